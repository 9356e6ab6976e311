/*
 * Builds one complete bid project in a temporary folder and drives TBBLL over it. The project has
 * a tender file, PDFs carrying a set number of seals, and parallel name and value lists that hold
 * the filled-in page. ValidateCustomPage must report nothing on the intact project, and exactly
 * the expected faults, in the validator's order, after a set of changes. TB.xml is checked field
 * by field, and the encrypted bid file is opened with the key and compared with the zip. Whether a
 * key is inserted is shared TestEnv state: Project inserts it, and the test that removes it
 * restores it in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AxiWebPDF;
using Xunit;
using ZBTools.BLL;
using ZBTools.Model;

namespace ZBTools.Tests
{
    /// <summary>投标校验（ValidateCustomPage）、TB.xml（ValidateTBXml）、加密签名的投标文件（generateTBFileNew）</summary>
    public class BidTests
    {
        /// <summary>
        /// Each item's pdf path is relative to the temp dir, with backslashes. The letter's
        /// signpdfcount of 2 matches the two seals Project puts on it. The item pdf names
        /// 设计费用清单.pdf, yet the fault test ties an unsigned 勘察费用清单.pdf to item 5.
        /// </summary>
        private const string ProjectXml = @"<yide><filetree>
  <item name=""2．投标函及投标函附录"" pdf=""BiaoShu\投标函及投标函附录.pdf"" signpdf=""1"" signpdfcount=""2"" />
  <item name=""4．投标保证金"" pdf=""BiaoShu\投标保证金.pdf"" up=""1"" signpdf=""0"" />
  <item name=""5．设计费用清单"" pdf=""BiaoShu\设计费用清单.pdf"" signpdf=""1"" signpdfcount=""1"" />
  <item name=""7．设计方案"" pdf=""BiaoShu\设计方案.pdf"" signpdf=""0"" />
  <item name=""6．资格审查资料"" url="""" />
  <item name=""4．联合体协议书（如有）"" pdf=""BiaoShu\联合体协议书.pdf"" up=""1"" signpdf=""1"" signpdfcount=""1"" />
  <item name=""定标材料"" pdf=""BiaoShu\定标材料.pdf"" up=""1"" signpdf=""0"" />
</filetree></yide>";

        /// <summary>
        /// Three people, the third with an empty isSelect. The TB.xml test expects 李四 as A1 with
        /// the 身份证 attachment and 王五 as A2. It expects no entry for 赵六.
        /// </summary>
        private const string Staff = "[{\"isSelect\":\"true\",\"isZongjian\":\"true\",\"RowGuid\":\"RY-001\",\"ZJName\":\"李四\",\"ZJZhiYeInFo\":[{\"isSelect\":\"true\",\"ZhengNO\":\"ZY-001\"}],"
            + "\"ZJAttach\":[{\"FileName\":\"身份证\",\"JSGC_FileType\":\"D101\",\"Row_ID\":\"801\",\"FileGuid\":\"F-801\"}]},"
            + "{\"isSelect\":\"true\",\"RowGuid\":\"RY-002\",\"ZJName\":\"王五\"},{\"isSelect\":\"\",\"RowGuid\":\"RY-003\",\"ZJName\":\"赵六\"}]";
        /// <summary>
        /// hetongPrice 1234500 comes out in TB.xml as GcPrice 123.45, a division by 10000. The
        /// attachment's JSGC_FileType C301 becomes the XMZL name.
        /// </summary>
        private const string Projects = "[{\"isSelect\":\"true\",\"RowGuid\":\"YJ-001\",\"BiaoDuanName\":\"南京某中学教学楼设计\",\"JianSheDanWeiName\":\"南京市教育局\",\"hetongPrice\":\"1234500\","
            + "\"PName\":\"李四\",\"remark\":\"类似\",\"QyYeJiAttach\":{\"JSGC_FileType\":\"C301\",\"FileGuid\":\"F-301\",\"OperateDate\":\"2024-05-02\"}}]";

        /// <summary>一个完整无误的投标项目：临时目录、招标文件、签好章的 PDF 与页面填写的值</summary>
        private static ProjectModel Project(out ArrayList names, out ArrayList values)
        {
            // Project always starts with a key inserted, so a test that pulled the key earlier
            // cannot leak into this one.
            TestEnv.InsertKey(true);
            var bll = new TBBLL();
            ProjectModel model = bll.InitProjectModel();
            // The project file name decides the output names checked later: 教学楼投标.KSNTF and
            // 教学楼投标.nKSNTF in ProjectDir.
            bll.UpdateProjectModel(model, Path.Combine(TestEnv.NewTempDir(), "教学楼投标.YDTF"));
            File.WriteAllText(model.ProjectXmlPath, ProjectXml);
            // The tender file fixes section BD001 and TenderFiles.ZBRPublicKey. These are what the
            // 标段编号 and 招标人公钥 values below must match.
            TenderFiles.Create(Path.Combine(model.TempDir, "ZBFile", "招标文件.KSNZF"), "ZB", "BD001", TenderFiles.PBZB("勘察", ("需要缴纳的保证金", "1")));
            string key = Environment.GetEnvironmentVariable("ZBTOOLS_USBKEY");
            // Seals per PDF: two on the letter, one each on the price list and the cover, none on
            // the deposit and the design text. Every PDF has one page.
            foreach (var (file, signs) in new[] { ("投标函及投标函附录", 2), ("投标保证金", 0), ("勘察费用清单", 1), ("投标文件封面", 1), ("设计方案正文", 0) })
            {
                string pdf = PdfFiles.Create(Path.Combine(model.TempDir, "BiaoShu", file + ".pdf"), file, 1);
                for (int i = 0; i < signs; i++) PdfFiles.Sign(pdf, key);
            }
            // The values are consistent with each other. 小写人民币 1500.5 equals the price list total
            // of 1200.5 + 300 and stays under the limit of 500000. Both bidder names equal the
            // unit name in the key, and 项目负责人Guid RY-001 is 李四 in the staff list.
            var pairs = new (string, string)[]
            {
                ("项目名称", "南京某中学教学楼"), ("标段编号", "BD001"), ("标段名称", "设计标段"), ("招标代理", "南京招标代理有限公司"), ("招标人名称", "南京市教育局"),
                ("投标人名称", TestEnv.UnitName), ("诚信库投标人名称", TestEnv.UnitName), ("投标人Guid", "DW-001"), ("工程创建时间", "2026-12-01T08:00:00"),
                ("工程Guid", "GC-001"), ("招标Guid", "ZB-GUID-001"), ("招标人公钥", TenderFiles.ZBRPublicKey), ("模板类型", "勘察"), ("投标人是否联合体", "0"),
                ("投标单位个数", ""), ("是否联合体投标", "0"), ("是否评定分离", "否"), ("是否信用承诺", "否"), ("保证金缴纳方式", "银行保函"), ("保函类型", "银行保函"),
                ("设计服务期限", "90"), ("报价方式", "0"), ("小写人民币", "1500.5"), ("最高投标限价", "500000"),
                ("设计费用清单表", "[{\"JinE\":\"1200.5\"},{\"JinE\":\"300\"}]"), ("营业执照链接", "http://127.0.0.1/y"), ("企业资质链接", "http://127.0.0.1/z"),
                ("资质等级表", "[{\"isSelect\":\"true\",\"ShowZY\":\"工程勘察专业类甲级\"},{\"isSelect\":\"true\",\"ShowZY\":\"工程设计建筑行业甲级\"}]"),
                ("监理人员表", Staff), ("已选中监理人员表", Staff), ("项目经理来源", "主体单位"), ("项目负责人Guid", "RY-001"), ("项目负责人姓名", "李四"),
                ("近年完成的类似项目情况表", Projects), ("正在设计和新承接的项目情况表", "[{\"isSelect\":\"true\",\"RowGuid\":\"YJ-002\",\"BiaoDuanName\":\"南京某医院门诊楼设计\"}]"), ("法人姓名", "张三"), ("代理人姓名", "李四"),
                ("是否零提供", "0"), ("招标方式", "公开招标"), ("资格审查方式", "0"),
            };
            names = new ArrayList(pairs.Select(p => p.Item1).ToList());
            values = new ArrayList(pairs.Select(p => p.Item2).ToList());
            return model;
        }

        /// <summary>
        /// Looks a value up by name. A name missing from the pairs gives IndexOf −1, and the
        /// assignment then throws.
        /// </summary>
        private static void Set(ArrayList names, ArrayList values, string name, string value) => values[names.IndexOf(name)] = value;

        /// <summary>
        /// Flattens each reported fault to "name|type|content", keeping the validator's order so
        /// that tests can compare whole sequences.
        /// </summary>
        private static List<string> Validate(ProjectModel model, ArrayList names, ArrayList values)
        {
            ArrayList n = new ArrayList(), url = new ArrayList(), err = new ArrayList(), type = new ArrayList(), content = new ArrayList();
            new TBBLL().ValidateCustomPage(model, names, values, ref n, ref url, ref err, ref type, ref content, true, new AxPDFReader(), false, false);
            return Enumerable.Range(0, n.Count).Select(i => n[i] + "|" + type[i] + "|" + content[i]).ToList();
        }

        [Fact]
        public void ValidateCustomPage_CompleteProjectHasNoFaults()
        {
            ProjectModel model = Project(out ArrayList names, out ArrayList values);
            Assert.Empty(Validate(model, names, values));
        }

        [Fact]
        public void ValidateCustomPage_ListsExactlyTheFaultsLeft()
        {
            ProjectModel model = Project(out ArrayList names, out ArrayList values);
            // Each change targets one expected fault. 现金 with 保函类型 still set gives the 保函类型 error.
            // A total of 2000 mismatches the list sum of 1500.5 and exceeds the limit of 1800. 王五
            // no longer matches Guid RY-001.
            Set(names, values, "保证金缴纳方式", "现金");
            Set(names, values, "设计服务期限", "九十");
            Set(names, values, "小写人民币", "2000");
            Set(names, values, "最高投标限价", "1800");
            Set(names, values, "诚信库投标人名称", "别的单位");
            Set(names, values, "近年完成的类似项目情况表", "[{\"isSelect\":\"\"}]");
            Set(names, values, "项目负责人姓名", "王五");
            Set(names, values, "标段编号", "BD009");
            Set(names, values, "招标人公钥", "OTHER");
            // A missing deposit PDF is only a warning. An unsigned price list and a letter with
            // one seal instead of two are errors.
            File.Delete(Path.Combine(model.TempDir, "BiaoShu", "投标保证金.pdf"));
            PdfFiles.Create(Path.Combine(model.TempDir, "BiaoShu", "勘察费用清单.pdf"), "未签", 1);
            string letter = PdfFiles.Create(Path.Combine(model.TempDir, "BiaoShu", "投标函及投标函附录.pdf"), "一个章", 1);
            PdfFiles.Sign(letter, Environment.GetEnvironmentVariable("ZBTOOLS_USBKEY"));

            // Assert.Equal compares in order, so the expected lines follow the validator's order,
            // not the order of the changes above.
            Assert.Equal(new[]
            {
                "保函类型|错误|投标保证金类型为现金、支票、免缴时，保函类型应为空！",
                "投标函|错误|服务期只能是数字，请检查！",
                "校验投标总价|错误|投标函中的投标总价：【2000】与费用清单中的合计报价：【1500.5】不同，请检查！",
                "近年完成的类似项目情况|警告|未选择诚信库数据！",
                "投标价格|错误|投标价格不能超过招标要求的最高限价，请检查！",
                "诚信库投标人名称|警告|诚信库投标人名称与加密锁中的名称不同，请检查！",
                "2．投标函及投标函附录|错误|必须包含单位公章和法人章！",
                "4．投标保证金|警告|未上传附件！",
                "5．设计费用清单|错误|未进行签章！",
                "校验项目负责人|错误|项目负责人ID或者名称不匹配，请检查资格审查资料中的（六）拟委任的主要人员汇总表和（七）主要人员简历表，或联系软件客服解决！",
                "校验招标人公钥|错误|验证招标公钥失败，请联系软件客服解决！",
                "校验招标标段编号|错误|验证招标标段编号失败，请联系软件客服解决！",
            }, Validate(model, names, values));

            // 其他标段的答疑文件带有该公钥时放行
            TenderFiles.Create(Path.Combine(model.TempDir, "ZBFile", "答疑.KSNCF"), "DY", "BD001", TenderFiles.PBZB("勘察"));
            // The answer file is written with the real key and then overwritten, so its
            // ZBREncryptPublicKey equals the OTHER now on the page.
            var doc = XDocument.Load(Path.Combine(model.TempDir, "ZBFile", "答疑.KSNCF"));
            doc.Root.Element("ZBREncryptPublicKey").Value = "OTHER";
            doc.Save(Path.Combine(model.TempDir, "ZBFile", "答疑.KSNCF"));
            // Only the key fault is checked; the other changes still fault.
            Assert.DoesNotContain(Validate(model, names, values), f => f.StartsWith("校验招标人公钥"));
        }

        [Fact]
        public void ValidateTBXml_WritesTBXmlWithSignedFilesAndSelections()
        {
            ProjectModel model = Project(out ArrayList names, out ArrayList values);
            // Each entry is "title\fpath". The slash in the title is dropped in TB.xml. The second
            // entry names a PDF that does not exist; it yields no TBFilesTech node, and validation
            // still returns "".
            string[] tech = { "1总体/方案\f" + @"BiaoShu\设计方案正文.pdf", "2缺\f" + @"BiaoShu\没有.pdf" };
            Assert.Equal("", new TBBLL().ValidateTBXml(names, values, model, 0, tech, new AxPDFReader()));

            XElement root = XDocument.Load(Path.Combine(model.TempDir, "TB.xml")).Root;
            Assert.Equal("南京某中学教学楼", (string)root.Attribute("XiangMuMC"));
            Assert.Equal(CommonBLL.getMachineKey(), (string)root.Attribute("MachineKey"));
            XElement biaoshu = root.Element("BiaoShu");
            // JiaoYanNumber is the MD5 of 小写人民币, the machine key and 工程创建时间 concatenated: "1500.5"
            // + key + "2026-12-01T08:00:00".
            Assert.Equal(CommonBLL.StringMD5Value("1500.5" + CommonBLL.getMachineKey() + "2026-12-01T08:00:00"), (string)biaoshu.Attribute("JiaoYanNumber"));

            List<XElement> bts = biaoshu.Element("TBNetFileInfo").Element("TBDWInfo").Elements("TBNetFileBT").ToList();
            Assert.Equal(new[] { "A1|李四", "A2|王五", "A3|南京某中学教学楼设计", "A3|南京某医院门诊楼设计" }, bts.Select(b => b.Attribute("ZLLX").Value + "|" + b.Attribute("Name").Value));
            Assert.Equal("身份证", (string)bts[0].Element("TBNetFileMX").Attribute("ZLMC"));
            XElement yeji = biaoshu.Element("TBNetFileInfo").Element("TBYeJiInfos");
            Assert.Equal("123.45", (string)yeji.Attribute("GcPrice"));

            List<XElement> files = biaoshu.Elements("TBFiles").ToList();
            // The design text goes into TBFilesTech rather than TBFiles, so four files remain
            // here, with the letter second.
            Assert.Equal(new[] { "投标文件封面", "投标函及投标函附录", "投标保证金", "勘察费用清单" }, files.Select(f => (string)f.Attribute("FileName")));
            string letter = Path.Combine(model.TempDir, "BiaoShu", "投标函及投标函附录.pdf");
            XElement letterNode = files[1];
            Assert.Equal("1.1", (string)letterNode.Attribute("FileCatalog"));
            // Ehash is the SHA-1 of the letter's bytes as uppercase hex without dashes.
            Assert.Equal(BitConverter.ToString(System.Security.Cryptography.SHA1.Create().ComputeHash(File.ReadAllBytes(letter))).Replace("-", ""), (string)letterNode.Attribute("Ehash"));
            // FileSignature is a base64 CMS signature detached from the PDF bytes. Exactly one
            // signer must verify against the base64 certificate in PbSignatureKey.
            var signed = new Org.BouncyCastle.Cms.CmsSignedData(new Org.BouncyCastle.Cms.CmsProcessableByteArray(File.ReadAllBytes(letter)), Convert.FromBase64String((string)letterNode.Attribute("FileSignature")));
            var cert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(Convert.FromBase64String((string)letterNode.Attribute("PbSignatureKey")));
            Assert.True(signed.GetSignerInfos().GetSigners().Cast<Org.BouncyCastle.Cms.SignerInformation>().Single().Verify(cert));

            XElement techNode = biaoshu.Elements("TBFilesTech").Single();
            Assert.Equal("1总体方案|设计方案正文.pdf|1.01", techNode.Attribute("FileName").Value + "|" + techNode.Attribute("TenderName").Value + "|" + techNode.Attribute("FileCatalog").Value);
            Assert.Equal("YJ-001", (string)biaoshu.Element("YJQK").Attribute("YeJiGuid"));
            Assert.Equal("C301", (string)biaoshu.Element("YJQK").Element("XMZL").Attribute("ZLMC"));

            List<XElement> info = root.Elements("TBInfo").ToList();
            // "张三、李四" joins 法人姓名 and 代理人姓名 with 、. The two selected 资质等级 rows are joined with ;.
            Assert.Equal(new[] { "1500.5", "李四", "张三、李四", "90", "RY-001", "工程勘察专业类甲级;工程设计建筑行业甲级", "银行保函", "否", "银行保函" }, info.Select(i => (string)i.Attribute("Value")));
            Assert.Equal(new[] { "公开招标", "0" }, root.Element("TBExtInfo").Elements("TBExtInfoMX").Select(i => (string)i.Attribute("Value")));
        }

        [Fact]
        public void GenerateTBFileNew_WritesEncryptedSignedBidFileThatDecryptsToTheZip()
        {
            ProjectModel model = Project(out ArrayList names, out ArrayList values);
            var bll = new TBBLL();
            // ValidateTBXml runs first to write TB.xml, which the zip checked below must contain.
            Assert.Equal("", bll.ValidateTBXml(names, values, model, 0, new string[0], new AxPDFReader()));
            Assert.True(bll.generateTBFileNew(names, values, model, CommonBLL.KeyType.CA锁, 0));

            string ksntf = Path.Combine(model.ProjectDir, "教学楼投标.KSNTF");
            string nksntf = Path.Combine(model.ProjectDir, "教学楼投标.nKSNTF");
            // The intermediate tb.zip in the temp dir must be gone afterwards.
            Assert.False(File.Exists(Path.Combine(model.TempDir, "tb.zip")));
            XElement root = XDocument.Load(ksntf).Root;
            Assert.Equal("ZB-GUID-001", (string)root.Element("UseZBFileGuid"));
            Assert.Equal(TestEnv.LockNo, (string)root.Element("UserIdentifier"));
            Assert.Equal(TestEnv.UnitName, (string)root.Element("UnitName"));
            Assert.Equal(TenderFiles.ZBRPublicKey, (string)root.Element("ZBREncryptPublicKey"));

            // 用锁中加密证书的私钥打开数字信封，再解密 Cryptograph，得到的即投标 zip
            var agent = UsbKeyBLL.GetEnCryptSC(0);
            Assert.Equal(UsbKeyBLL.GetEnCryptCertContent(agent), (string)root.Element("TBREncryptPublicKey"));
            // The envelope opened with the key's encryption certificate yields the 3DES key info
            // that decrypts the base64 Cryptograph.
            string keyInfo = agent.DecryptMsgCMSEnvelope((string)root.Element("DigitalEnvelope"));
            string enc = Path.Combine(model.ProjectDir, "c.enc"), dec = Path.Combine(model.ProjectDir, "c.zip");
            File.WriteAllBytes(enc, Convert.FromBase64String((string)root.Element("Cryptograph")));
            Assert.True(agent.SymDecryptFile(enc, "3DES", keyInfo, dec));
            // The decrypted bytes equal the .nKSNTF file, so that file is the plain bid zip.
            Assert.Equal(File.ReadAllBytes(nksntf), File.ReadAllBytes(dec));
            // Ehash is the hash of the Cryptograph text as stored, not of the zip.
            Assert.Equal(agent.CalculateDataHash((string)root.Element("Cryptograph")), (string)root.Element("Ehash"));
            // The zip stores names in GB2312 while DotNetZip reads them as code page 437. Each
            // name is therefore turned back into its bytes and decoded as GB2312, then sorted
            // ordinally, which puts every BiaoShu/ entry before TB.xml.
            using (var zip = Ionic.Zip.ZipFile.Read(dec))
                Assert.Equal(new[] { "BiaoShu/勘察费用清单.pdf", "BiaoShu/投标保证金.pdf", "BiaoShu/投标函及投标函附录.pdf", "BiaoShu/投标文件封面.pdf", "BiaoShu/设计方案正文.pdf", "TB.xml" },
                    zip.EntryFileNames.Select(n => System.Text.Encoding.GetEncoding("gb2312").GetString(System.Text.Encoding.GetEncoding(437).GetBytes(n))).OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void GenerateTBFileNew_WithoutKeyFailsAfterMessage()
        {
            ProjectModel model = Project(out ArrayList names, out ArrayList values);
            var bll = new TBBLL();
            Assert.Equal("", bll.ValidateTBXml(names, values, model, 0, new string[0], new AxPDFReader()));
            // Simulates a pulled key. The finally block reinserts it even when an assertion fails,
            // so later tests find a key.
            TestEnv.InsertKey(false);
            bool result = true;
            try
            {
                // CloseMessageBoxes runs the call, closes each box it shows and returns their
                // texts. Exactly one box is allowed, and one of its lines must be the key error.
                List<string> boxes = TestEnv.CloseMessageBoxes(() => result = bll.generateTBFileNew(names, values, model, CommonBLL.KeyType.CA锁, 0));
                Assert.Equal("获取加密锁证书失败，请确认是否插入正确的加密锁！", Assert.Single(boxes).Split('\n').First(t => t.StartsWith("获取")));
            }
            finally
            {
                TestEnv.InsertKey(true);
            }
            Assert.False(result);
            // The failure must leave no bid file behind.
            Assert.False(File.Exists(Path.Combine(model.ProjectDir, "教学楼投标.KSNTF")));
        }
    }
}
