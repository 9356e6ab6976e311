/*
 * Runs TBBLL, QyService and CommonBLL.Download against a local StubServer that serves the
 * enterprise-data, electronic-licence and qualification endpoints. StubServerFixture picks a free
 * loopback port, starts the server with enterprises.xml from the output folder, and writes the
 * service addresses into the application Settings. Through IClassFixture, xUnit creates one
 * fixture that all OnlineTests share. Every test constructor resets the SJ address, because one
 * test changes it, and inserts the default key. Results are checked as XML or JSON text, and
 * failures are checked through the message-box texts that TestEnv.CloseMessageBoxes collects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;
using ZBTools.BLL;
using ZBTools.WebService;

namespace ZBTools.Tests
{
    /// <summary>本机替身服务器（诚信库与电子证照接口），测试开始时在空闲端口启动，各地址设置指向它</summary>
    public class StubServerFixture : IDisposable
    {
        public StubServerFixture()
        {
            // Binding to port 0 lets the system choose a free port; the port number is read and
            // the listener stopped so the stub server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new StubServer.Server(Port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "enterprises.xml"), "YOUR_API_KEY");
            PointSettingsAt("/QyWebService/ServiceSJ.asmx");
        }

        public int Port { get; private set; }
        public StubServer.Server Server { get; private set; }
        public string Base => "http://127.0.0.1:" + Port;

        /// <summary>
        /// Only the SJ path changes between calls; the KC service and the API base always point at
        /// the stub server's root.
        /// </summary>
        public void PointSettingsAt(string sjPath)
        {
            var settings = ZBTools.Properties.Settings.Default;
            settings["ServiceSJUrl"] = Base + sjPath;
            settings["ServiceKCUrl"] = Base + "/QyWebService/ServiceKC.asmx";
            settings["ApiBaseUrl"] = Base;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>诚信库数据、电子营业执照与电子资质、标段记录更新、下载</summary>
    public class OnlineTests : IClassFixture<StubServerFixture>
    {
        private readonly StubServerFixture _server;

        public OnlineTests(StubServerFixture server)
        {
            _server = server;
            // The fixture is shared, and the fallback test leaves the SJ address ending in a
            // slash, so every test starts from the normal path.
            server.PointSettingsAt("/QyWebService/ServiceSJ.asmx");
            TestEnv.InsertKey(true);
        }

        [Fact]
        public void GetQyXML_ByTemplateSoapAndHttpPostFallback()
        {
            foreach (string template in new[] { "设计", "勘察", "检测" })
            {
                // All three template types must return the NewDataSet XML for the same unit Guid.
                string xml = QyService.GetQyXML(CommonBLL.KeyType.CA锁, template);
                Assert.StartsWith("<xml><NewDataSet>", xml);
                Assert.Contains("<DanWeiGuid>0A1B2C3D-0001-4000-8000-000000000001</DanWeiGuid>", xml);
            }

            // SOAP 地址不通时改用 HTTP POST
            _server.PointSettingsAt("/QyWebService/ServiceSJ.asmx/");
            string fallback = QyService.GetQyXML(CommonBLL.KeyType.CA锁, "设计");
            Assert.StartsWith("<xml><NewDataSet>", fallback);
            // The fallback response must carry the same unit data as the SOAP response did.
            Assert.Contains("<FaRen>张三</FaRen>", fallback);

            string result = null;
            // An unknown template type returns an empty string and shows an error box instead of
            // throwing; CloseMessageBoxes dismisses the boxes and returns their text.
            List<string> boxes = TestEnv.CloseMessageBoxes(() => result = QyService.GetQyXML(CommonBLL.KeyType.CA锁, "监理"));
            Assert.Equal("", result);
            Assert.Contains(boxes, b => b.Contains("获取模板类型出错"));
        }

        [Fact]
        public void VaildateCertUnit_TrueForKnownLockFalseForUnknown()
        {
            var bll = new TBBLL();
            Assert.True(bll.VaildateCertUnit(CommonBLL.KeyType.CA锁, "设计", out string xml));
            Assert.Contains("南京测试设计院有限公司", xml);

            string other = TestEnv.NewTempDir();
            // A shell script builds a second key folder for a unit and lock number the stub does
            // not know, and ZBTOOLS_USBKEY points the code at it. The finally block calls
            // InsertKey(true) to return to the default key.
            TestEnv.Run(Path.Combine(TestEnv.RepoRoot, "stubs", "make-usbkey.sh"), "\"" + other + "\" 外地单位 LOCK999 91000000000000000X");
            Environment.SetEnvironmentVariable("ZBTOOLS_USBKEY", other);
            try
            {
                Assert.False(bll.VaildateCertUnit(CommonBLL.KeyType.CA锁, "设计", out xml));
                // On failure the out value holds the error message instead of XML.
                Assert.Equal("未查询到该加密锁对应的企业信息", xml);
            }
            finally
            {
                TestEnv.InsertKey(true);
            }
        }

        [Fact]
        public void GetCertUnitValues_EveryGroupKeepingEarlierSelections()
        {
            var bll = new TBBLL();
            Assert.True(bll.VaildateCertUnit(CommonBLL.KeyType.电子营业执照, "勘察", out string xml));
            // names and old run in parallel: each position holds the previous JSON selection for
            // that group, or an empty string, and values comes back in the same order.
            string[] names = { "投标人基本情况表", "资质等级表", "联合体业绩资料表2", "获奖情况表", "近年完成的类似项目情况表", "监理人员表", "投标人名称",
                "加密锁锁号", "投标人统一社会信用代码", "投标人地址", "法定代表人姓名", "开户银行", "银行账号", "投标人Guid", "其他" };
            string[] old = new string[names.Length];
            for (int i = 0; i < old.Length; i++) old[i] = "";
            old[1] = "[{\"ZiZhiCode\":\"ZZ-001\",\"isSelect\":\"true\",\"ZhengshuNo\":\"自填证书号\"}]";
            // The remark contains an escaped quote, a backslash and a newline to show that earlier
            // text survives being parsed and written again. YJ-001 has an empty isSelect.
            old[4] = "[{\"RowGuid\":\"YJ-002\",\"isSelect\":\"true\",\"remark\":\"旧\\\"备注\\\\\\n\",\"hetongPrice\":\"88\"},{\"RowGuid\":\"YJ-001\",\"isSelect\":\"\"}]";
            // selIndex records the earlier order, and the second person also carries a nested
            // practice-certificate selection.
            old[5] = "[{\"RowGuid\":\"RY-002\",\"isSelect\":\"true\",\"selIndex\":\"0\",\"PrjRenzhi\":\"结构\"},"
                + "{\"RowGuid\":\"RY-001\",\"isSelect\":\"true\",\"selIndex\":\"1\",\"isZongjian\":\"true\",\"ZJZhiYeInFo\":{\"ZhengNO\":\"ZY-001\",\"FaZhengDate\":\"2010-01-01\",\"isSelect\":\"true\"}}]";
            string[] values = bll.GetCertUnitValues(names, xml, old, CommonBLL.KeyType.电子营业执照, 0);

            JObject info = (JObject)JArray.Parse(values[0]).Single();
            Assert.Equal("南京测试设计院有限公司", (string)info["DanWeiName"]);
            Assert.Equal("http://203.0.113.10/ZiLiaoWebService/ShowZiLiao.aspx?C0=101", (string)info["zhizhaoUrl"]);
            JObject zz = (JObject)JArray.Parse(values[1]).Single();
            // The selected qualification keeps both its flag and the certificate number the user
            // typed in.
            Assert.Equal("true|自填证书号", zz["isSelect"] + "|" + zz["ZhengshuNo"]);
            Assert.Equal(2, JArray.Parse(values[2]).Count);
            Assert.Equal("http://203.0.113.10/ZiLiaoWebService/ShowZiLiao.aspx?C7=702", (string)JArray.Parse(values[3]).Single()["hyperlink"]);
            JArray projects = JArray.Parse(values[4]);
            // Projects come back unselected first; the unselected row has empty isSelect and
            // remark, and the selected row keeps its remark exactly, including the quote,
            // backslash and newline.
            Assert.Equal(new[] { "|", "true|旧\"备注\\\n" }, projects.Select(p => p["isSelect"] + "|" + p["remark"]));
            Assert.Equal("88", (string)projects[1]["hetongPrice"]);

            // 总监与人员按原先的选择顺序排在前面
            JArray staff = JArray.Parse(values[5]);
            Assert.Equal(new[] { "王五|true|结构|", "李四|true||true" }, staff.Select(p => p["ZJName"] + "|" + p["isSelect"] + "|" + p["PrjRenzhi"] + "|" + p["isZongjian"]));
            Assert.Equal("高级工程师", (string)staff[1]["ZhiCheng"]);
            // The nested certificate selection survives, and ZhiCheng comes from the server data
            // rather than the old selection.
            Assert.Equal("true", (string)staff[1]["ZJZhiYeInFo"]["isSelect"]);

            // The last nine entries are plain strings in the order of names, ending with an empty
            // value for the unrecognised name 其他.
            Assert.Equal(new[] { TestEnv.UnitName, TestEnv.LockNo, TestEnv.Uscc, "南京市建邺区江东中路1号", "张三", "中国银行南京分行", "1234567890",
                "0A1B2C3D-0001-4000-8000-000000000001", "" }, values.Skip(6));
        }

        [Fact]
        public void ElectronicLicenceAndQualification_KeepSelectionAndHandleErrors()
        {
            var bll = new TBBLL();
            // The previous selection is matched by ROWGUID, so the returned licence keeps isSelect
            // true.
            JObject licence = (JObject)JArray.Parse(bll.GetUnitScc(TestEnv.UnitName, TestEnv.Uscc, "[{\"ROWGUID\":\"BL-001\",\"isSelect\":\"true\"}]")).Single();
            Assert.Equal("存续（在营、开业、在册）|true", licence["REGIST_STATUS"] + "|" + licence["isSelect"]);

            // With no previous selection, isSelect is empty both on the certificate and on each
            // qualification name. Each name is an object whose MC has "#text" and "@isSelect", the
            // shape Json.NET gives XML elements that carry attributes.
            JObject qual = (JObject)JArray.Parse(bll.GetUnitQyzz(TestEnv.Uscc, "")).Single();
            Assert.Equal("A132000001|", qual["ZZZSH"] + "|" + qual["isSelect"]);
            Assert.Equal(new[] { "建筑行业（建筑工程）甲级", "市政行业（道路工程）乙级" }, qual["ZZMC"].Select(m => (string)m["MC"]["#text"]));
            Assert.Equal("", (string)qual["ZZMC"][0]["MC"]["@isSelect"]);

            string result = null;
            // For an unknown credit code the result is an empty string, and the server's message
            // appears inside 【】 in the error box.
            List<string> boxes = TestEnv.CloseMessageBoxes(() => result = bll.GetUnitScc("某单位", "000", ""));
            Assert.Equal("", result);
            Assert.Contains(boxes, b => b.Contains("调用获取电子营业执照接口失败：【未查询到该统一社会信用代码的企业】"));
            boxes = TestEnv.CloseMessageBoxes(() => result = bll.GetUnitQyzz("000", "[]"));
            Assert.Equal("", result);
            Assert.Contains(boxes, b => b.Contains("调用获取电子企业资质接口失败"));
        }

        [Fact]
        public void UpdateRecordSel_RecordsBidSection()
        {
            var bll = new TBBLL();
            // The stub records the pair of row Guid and bid section it receives, and the test
            // reads that pair back from Records.
            Assert.True(bll.UpdateRecordSel("BL-001", "BD001", "电子营业执照"));
            Assert.Contains(new KeyValuePair<string, string>("BL-001", "BD001"), _server.Server.Records);

            bool ok = true;
            // An empty row Guid gives false and an error box that quotes the server's
            // missing-parameter message.
            List<string> boxes = TestEnv.CloseMessageBoxes(() => ok = bll.UpdateRecordSel("", "BD001", "电子企业资质"));
            Assert.False(ok);
            Assert.Contains(boxes, b => b.Contains("调用更新电子企业资质记录接口失败：【缺少参数】"));
        }

        [Fact]
        public void Download_SavesFileOrReportsError()
        {
            string file = Path.Combine(TestEnv.NewTempDir(), "服务.html");
            // Success returns the literal "Succefull" and saves the page to the file. A path the
            // server does not serve returns text that starts with "Error:".
            Assert.Equal("Succefull", CommonBLL.Download(_server.Base + "/QyWebService/ServiceKC.asmx", file));
            Assert.Contains("ServiceKC", File.ReadAllText(file));
            Assert.StartsWith("Error:", CommonBLL.Download(_server.Base + "/没有", file + ".2"));
        }
    }
}
