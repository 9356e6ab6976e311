/*
 * Tests TBBLL readers for the envelopes built by TenderFiles. The readers fill parallel ArrayLists
 * of names and values plus a list of scoring items, and V looks up one value by name. Also covers
 * CommonBLL's machine key format and its 7z compress and extract, including failure when 7z.exe is
 * missing from the root path.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using ZBTools.BLL;

namespace ZBTools.Tests
{
    /// <summary>读取招标文件与答疑文件、招标基本信息、机器码、7z 压缩</summary>
    public class TenderTests
    {
        /// <summary>
        /// Looks up a value by name in the parallel names and values lists.
        /// </summary>
        private static string V(ArrayList names, ArrayList values, string name) => CommonBLL.GetValue(names, values, name);

        [Fact]
        public void LoadZBFile_UnpacksWith7zAndReadsValues()
        {
            string temp = TestEnv.NewTempDir();
            string file = TenderFiles.Create(Path.Combine(TestEnv.NewTempDir(), "招标文件.KSNZF"), "ZB", "BD001",
                TenderFiles.PBZB("勘察设计一体", ("需要缴纳的保证金", "20000"), ("最高投标限价", "500000"), ("开标时间", "2026-12-30T09:30:00"),
                    ("是否零提供", "是"), ("是否评定分离", "1"), ("报价方式", "0"), ("招标方式", "公开招标"), ("是否联合体投标", "1")));
            ArrayList names = new ArrayList(), values = new ArrayList(), ctlg = new ArrayList();
            // The first argument is the folder the envelope is unpacked into.
            Assert.True(new TBBLL().loadZBFile(temp, file, ref names, ref values, ref ctlg));

            // PBZB.xml is extracted under ZBFile, and the intermediate zbfile.zip is removed
            // afterwards.
            Assert.True(File.Exists(Path.Combine(temp, "ZBFile", "PBZB.xml")));
            Assert.False(File.Exists(Path.Combine(temp, "ZBFile", "zbfile.zip")));
            Assert.Equal("ZB-GUID-001", V(names, values, "招标Guid"));
            Assert.Equal(TenderFiles.ZBRPublicKey, V(names, values, "招标人公钥"));
            Assert.Equal("BD001", V(names, values, "标段编号"));
            Assert.Equal("4.0", V(names, values, "招标信封版本号"));
            Assert.Equal("南京市教育局", V(names, values, "招标人名称"));
            // The "T" between date and time in the bookmark value becomes a space.
            Assert.Equal("2026-12-30 09:30:00", V(names, values, "开标时间"));
            Assert.Equal("500000", V(names, values, "最高投标限价"));
            Assert.Equal("1", V(names, values, "是否联合体投标"));
            // The template "勘察设计一体" maps to the template type "勘察" and the scoring type "勘察纲要".
            Assert.Equal("勘察", V(names, values, "模板类型"));
            Assert.Equal("勘察纲要", V(names, values, "评分类型"));
            // The conversions run both ways: "是" for 是否零提供 is stored as "1", while "1" for 是否评定分离
            // is stored as "是".
            Assert.Equal("1", V(names, values, "是否零提供"));
            Assert.Equal("是", V(names, values, "是否评定分离"));
            // Each scoring item is its Xh followed by its Psys with "/" removed.
            Assert.Equal(new[] { "1总体方案", "2进度计划" }, ctlg.Cast<string>());

            JArray info = JArray.Parse(new TBBLL().GetZBBaseInfoJson(Path.Combine(temp, "ZBFile")));
            // The base-info JSON lists these seven name/value rows in this fixed order.
            Assert.Equal(new[] { "项目名称", "标段编号", "标段名称", "招标人名称", "招标代理", "需要缴纳的保证金", "最高投标限价" }, info.Select(r => (string)r["Name"]));
            Assert.Equal("BD001", (string)info[1]["Value"]);
        }

        [Fact]
        public void AddZBExValue_DefaultsAndYesReadings()
        {
            ArrayList names = new ArrayList(), values = new ArrayList(), ctlg = new ArrayList();
            var pbzb = TenderFiles.PBZB("检测工程", ("需要缴纳的保证金", "0"), ("是否零提供", "否"), ("是否评定分离", "是"));
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(pbzb.ToString());
            // Missing bookmarks get defaults: "无" for the price limit, "0" for the consortium
            // flag, and "" for the opening time and quote method. "否" reads as "0", and "检测工程"
            // maps to "检测".
            new TBBLL().AddZBExValue("", doc.DocumentElement, ref names, ref values, ref ctlg, "3.0");
            Assert.Equal("无", V(names, values, "最高投标限价"));
            Assert.Equal("0", V(names, values, "是否联合体投标"));
            Assert.Equal("0", V(names, values, "是否零提供"));
            Assert.Equal("是", V(names, values, "是否评定分离"));
            Assert.Equal("检测", V(names, values, "模板类型"));
            Assert.Equal("", V(names, values, "开标时间"));
            Assert.Equal("", V(names, values, "报价方式"));
        }

        [Fact]
        public void LoadZBFile_RejectsFileWithoutGuid()
        {
            string file = TenderFiles.Create(Path.Combine(TestEnv.NewTempDir(), "a.KSNZF"), "ZB", "BD001", TenderFiles.PBZB("设计", ("需要缴纳的保证金", "1")), guid: "");
            ArrayList names = new ArrayList(), values = new ArrayList(), ctlg = new ArrayList();
            // An empty GUID is rejected before any values are added, so names stays empty.
            Assert.False(new TBBLL().loadZBFile(TestEnv.NewTempDir(), file, ref names, ref values, ref ctlg));
            Assert.Empty(names);
        }

        [Fact]
        public void LoadDYFile_ChecksBidSectionAndReadsValues()
        {
            string temp = TestEnv.NewTempDir();
            string file = TenderFiles.Create(Path.Combine(TestEnv.NewTempDir(), "答疑.KSNCF"), "DY", "BD001", TenderFiles.PBZB("设计", ("需要缴纳的保证金", "30000")), guid: "DY-GUID");
            var bll = new TBBLL();
            ArrayList names = new ArrayList(), values = new ArrayList(), ctlg = new ArrayList();
            string error = "";
            // A section number that does not match stops loading, sets the message below and adds
            // no values.
            Assert.False(bll.loadDYFile(temp, file, ref names, ref values, ref ctlg, ref error, "BD002"));
            Assert.Equal("该答疑文件的标段编号与招标文件中的标段编号不同！", error);
            Assert.Empty(names);

            error = "";
            // The trailing space in "BD001 " still matches, so the comparison ignores surrounding
            // whitespace.
            Assert.True(bll.loadDYFile(temp, file, ref names, ref values, ref ctlg, ref error, "BD001 "));
            Assert.Equal("DY-GUID", V(names, values, "招标Guid"));
            // In a clarification file the deposit is stored under "招标文件保证金", and the template "设计"
            // gives the scoring type "设计方案".
            Assert.Equal("30000", V(names, values, "招标文件保证金"));
            Assert.Equal("设计方案", V(names, values, "评分类型"));

            names = new ArrayList(); values = new ArrayList();
            // The shorter overload skips the section check and still reads the template type.
            Assert.True(bll.loadDYFile(temp, file, ref names, ref values, ref ctlg));
            Assert.Equal("设计", V(names, values, "模板类型"));
        }

        [Fact]
        public void MachineKey_HasMacDiskAndCpu()
        {
            // The key has three "@"-separated parts: a MAC address as six dash-joined hex pairs, a
            // non-empty disk value and 16 hex digits for the CPU.
            string[] parts = CommonBLL.getMachineKey().Split('@');
            Assert.Equal(3, parts.Length);
            Assert.Matches("^([0-9A-F]{2}-){5}[0-9A-F]{2}$", parts[0]);
            Assert.NotEqual("", parts[1]);
            Assert.Matches("^[0-9A-F]{16}$", parts[2]);
        }

        [Fact]
        public void ZipDirBy7Z_ThenUnzipFileBy7Z()
        {
            string src = TestEnv.NewTempDir();
            Directory.CreateDirectory(Path.Combine(src, "下级"));
            File.WriteAllText(Path.Combine(src, "下级", "说明.txt"), "内容");
            string zip = Path.Combine(TestEnv.NewTempDir(), "包.zip");
            // A non-zip file already at the target must be replaced, since IsZip then passes.
            File.WriteAllText(zip, "旧文件");
            Assert.True(CommonBLL.zipDirBy7Z(src, zip, 5));
            Assert.True(CommonBLL.IsZip(zip));
            string dst = Path.Combine(TestEnv.NewTempDir(), "解压");
            Assert.True(CommonBLL.unZipFileBy7Z(zip, dst));
            Assert.Equal("内容", File.ReadAllText(Path.Combine(dst, "下级", "说明.txt")));
            // A missing archive or a missing source folder returns false.
            Assert.False(CommonBLL.unZipFileBy7Z(zip + ".none", dst));
            Assert.False(CommonBLL.zipDirBy7Z(src + "-none", zip, 5));

            // 7z 运行失败（不是压缩包）或启动不了（程序不在）时返回 false
            string broken = Path.Combine(TestEnv.NewTempDir(), "坏.zip");
            File.WriteAllText(broken, "不是压缩包");
            Assert.False(CommonBLL.unZipFileBy7Z(broken, dst));
            string exe = Path.Combine(FileBLL.GetRootPath(), "7z.exe");
            // Renaming 7z.exe makes both calls fail to start it. The finally block restores it so
            // later tests still find it.
            File.Move(exe, exe + ".bak");
            try
            {
                Assert.False(CommonBLL.zipDirBy7Z(src, zip, 5));
                Assert.False(CommonBLL.unZipFileBy7Z(zip, dst));
            }
            finally
            {
                File.Move(exe + ".bak", exe);
            }
        }
    }
}
