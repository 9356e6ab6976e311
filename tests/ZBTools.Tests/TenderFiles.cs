/*
 * Builds tender and clarification files for TenderTests. PBZB makes the PBZB.xml tree: fixed
 * project attributes, one ZBInfoMx per bookmark pair and two technical scoring items. Create zips
 * that XML with DotNetZip, Base64-encodes the zip and writes it into an XML envelope of header
 * elements whose names depend on the prefix. TBBLL then unpacks these files, and the tests compare
 * the values it reads.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Linq;

namespace ZBTools.Tests
{
    /// <summary>测试用的招标文件（.KSNZF）与答疑文件（.KSNCF）：头部元素与 Base64 的 zip（内含 PBZB.xml）</summary>
    internal static class TenderFiles
    {
        /// <summary>
        /// Exposed so tests can compare the key TBBLL reads back from the envelope.
        /// </summary>
        public const string ZBRPublicKey = "ZBR-ENCRYPT-KEY-001";

        public static XElement PBZB(string template, params (string mark, string value)[] marks)
        {
            var info = new XElement("ZBInfo");
            // Each (mark, value) pair becomes a ZBInfoMx element with a BookMarkName and a
            // MarkValue.
            foreach (var (mark, value) in marks) info.Add(new XElement("ZBInfoMx", new XAttribute("BookMarkName", mark), new XAttribute("MarkValue", value)));
            // UseZBTempName carries the template name, from which the reader derives the template
            // and scoring types. The "/" in "进度/计划" is dropped on reading, giving "2进度计划".
            return new XElement("ZBXML", new XAttribute("XiangMuMC", "南京某中学教学楼"), new XAttribute("BiaoDuanBM", "BD001"), new XAttribute("BiaoDuanMC", "设计标段"),
                new XAttribute("JianSheDW", "南京市教育局"), new XAttribute("ZhaoBiaoDL", "南京招标代理有限公司"), new XAttribute("ProjectType", "房建"),
                new XAttribute("UseZBTempName", template),
                new XElement("BiaoShu", info, new XElement("PFMethod", new XElement("PBBFSet", new XAttribute("IsAllowZGYS", "0")),
                    new XElement("XXPS", new XElement("TechPS",
                        new XElement("TechCS", new XAttribute("Xh", "1"), new XAttribute("Psys", "总体方案")),
                        new XElement("TechCS", new XAttribute("Xh", "2"), new XAttribute("Psys", "进度/计划")))))));
        }

        /// <summary>prefix 为 ZB（招标文件）或 DY（答疑文件）</summary>
        public static string Create(string path, string prefix, string bdNo, XElement pbzb, string guid = "ZB-GUID-001")
        {
            byte[] zip;
            using (var ms = new MemoryStream())
            {
                using (var z = new Ionic.Zip.ZipFile(Encoding.UTF8))
                {
                    z.AddEntry("PBZB.xml", Encoding.UTF8.GetBytes(pbzb.ToString()));
                    z.Save(ms);
                }
                // The zip is taken from the stream only after the ZipFile has saved into it.
                zip = ms.ToArray();
            }
            // The prefix sets both the root name and the prefixed element names. For example, "DY"
            // gives DYFile, DYGuid, DYFileDigitalSignal and DYFileContent.
            var root = new XElement(prefix == "ZB" ? "ZBFile" : "DYFile",
                new XElement(prefix + "Guid", guid), new XElement("UserIdentifier", "ZBLOCK01"), new XElement("ZBRPublicKey", "ZBR-SIGN-KEY"),
                new XElement("ZBREncryptPublicKey", ZBRPublicKey), new XElement(prefix + "FileDigitalSignal", "SIGNATURE"),
                new XElement("BiaoDuanNo", bdNo), new XElement("BiaoDuanName", "设计标段"), new XElement("CreateData", "2026-12-01 10:00:00"),
                new XElement("UnitName", "南京市教育局"), new XElement("Version", "4.0"), new XElement("SoftName", "招标工具"), new XElement("CheckNo", ""),
                new XElement(prefix + "FileContent", Convert.ToBase64String(zip)));
            // The parent folder is created so the path may point into a directory that does not
            // exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            root.Save(path);
            return path;
        }
    }
}
