// 替身：诚信库 Web 服务（ServiceSJ.asmx、ServiceKC.asmx 的 GetJLQyAllInFo，SOAP 与 HTTP POST）和电子证照接口
// （/api/v2/business、/api/v2/qualient、/projectregservice/receive_record/v2/update）的本机服务器。
// 按企业数据文件（默认 enterprises.xml）回答；验证码、锁号或 apikey 不对时给出客户端处理的错误回答。
// 用法：mono StubServer.exe 端口 [企业数据文件] [apikey]，只监听 127.0.0.1。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly XmlDocument _data = new XmlDocument();
        private readonly string _apiKey;

        /// <summary>收到的标段记录更新：info_guid 与 bid_section_code</summary>
        public readonly List<KeyValuePair<string, string>> Records = new List<KeyValuePair<string, string>>();

        public Server(int port, string dataFile, string apiKey)
        {
            _data.Load(dataFile);
            _apiKey = apiKey;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: StubServer.exe PORT [DATAFILE] [APIKEY]");
                return 2;
            }
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "enterprises.xml");
            using (new Server(int.Parse(args[0]), dataFile, args.Length > 2 ? args[2] : "YOUR_API_KEY"))
            {
                Console.WriteLine("listening on http://127.0.0.1:" + args[0] + "/");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(ar);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Handle(context);
            }
            catch (Exception ex)
            {
                // Any failure, such as a SOAP body that is not XML, gets a plain-text 500 here. An
                // ASP.NET web service would answer a SOAP request's failure with a SOAP fault.
                Reply(context, 500, "text/plain", ex.Message);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            // Any POST to an .asmx path is answered as GetJLQyAllInFo, whatever its SOAPAction or
            // body element. An ASP.NET web service would dispatch on the operation named and fault
            // on an unknown one.
            if (path.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase) && request.HttpMethod == "POST")
            {
                var soap = new XmlDocument();
                soap.LoadXml(body);
                Func<string, string> arg = name => soap.GetElementsByTagName(name).Cast<XmlNode>().Select(n => n.InnerText).FirstOrDefault() ?? "";
                string result = GetJLQyAllInFo(arg("ValidateCode"), arg("AssID"));
                Reply(context, 200, "text/xml; charset=utf-8",
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                    + "<GetJLQyAllInFoResponse xmlns=\"http://tempuri.org/\"><GetJLQyAllInFoResult>" + SecurityElementEscape(result)
                    + "</GetJLQyAllInFoResult></GetJLQyAllInFoResponse></soap:Body></soap:Envelope>");
            }
            else if (path.Contains(".asmx/") && path.EndsWith("/GetJLQyAllInFo"))
            {
                var form = HttpUtility.ParseQueryString(body);
                Reply(context, 200, "text/xml; charset=utf-8", "<?xml version=\"1.0\" encoding=\"utf-8\"?><string xmlns=\"http://tempuri.org/\">"
                    + SecurityElementEscape(GetJLQyAllInFo(form["ValidateCode"], form["AssID"])) + "</string>");
            }
            else if (path.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase))
            {
                // Every other request to an .asmx path, ?WSDL included, gets this fixed page,
                // since the query is not part of AbsolutePath. An ASP.NET web service would return
                // its help page, and its WSDL for ?WSDL.
                Reply(context, 200, "text/html; charset=utf-8", "<html><body><h1>" + Path.GetFileNameWithoutExtension(path) + "</h1><p>GetJLQyAllInFo</p></body></html>");
            }
            else if (path == "/api/v2/business" || path == "/api/v2/qualient")
            {
                var query = request.QueryString;
                var answer = new JObject();
                XmlNode enterprise = _data.SelectSingleNode("//Enterprise[@Uscc=" + XPathLiteral(query["uniscid"] ?? "") + "]");
                if (query["apikey"] != _apiKey) { answer["flag"] = "-1"; answer["message"] = "apikey无效"; }
                else if (enterprise == null) { answer["flag"] = "-1"; answer["message"] = "未查询到该统一社会信用代码的企业"; }
                else
                {
                    answer["flag"] = "1";
                    answer["message"] = "查询成功";
                    var data = new JArray();
                    foreach (XmlNode item in enterprise.SelectNodes(path.EndsWith("business") ? "Business/data" : "Qualient/data"))
                    {
                        data.Add(JObject.Parse(JsonConvert.SerializeXmlNode(item, Newtonsoft.Json.Formatting.None, true)));
                    }
                    answer["data"] = data;
                }
                Reply(context, 200, "application/json; charset=utf-8", answer.ToString(Newtonsoft.Json.Formatting.None));
            }
            else if (path == "/projectregservice/receive_record/v2/update" && request.HttpMethod == "POST")
            {
                var form = HttpUtility.ParseQueryString(body);
                var answer = new JObject();
                if (request.QueryString["apikey"] != _apiKey) { answer["code"] = "400101"; answer["message"] = "apikey无效"; }
                else if (string.IsNullOrEmpty(request.QueryString["info_guid"]) || string.IsNullOrEmpty(form["bid_section_code"])) { answer["code"] = "400102"; answer["message"] = "缺少参数"; }
                else
                {
                    lock (Records) Records.Add(new KeyValuePair<string, string>(request.QueryString["info_guid"], form["bid_section_code"]));
                    answer["code"] = "200103";
                    answer["message"] = "正常返回：receive_record 记录更新成功";
                }
                Reply(context, 200, "application/json; charset=utf-8", answer.ToString(Newtonsoft.Json.Formatting.None));
            }
            else
            {
                Reply(context, 404, "text/plain", "not found");
            }
        }

        /// <summary>验证码为 MD5(大写("ABC"+锁号+"SAMPLE"+"ABC"))；通过时返回该锁号企业的 NewDataSet</summary>
        private string GetJLQyAllInFo(string validateCode, string assId)
        {
            string expected;
            using (MD5 md5 = MD5.Create())
                expected = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(("ABC" + assId + "SAMPLE" + "ABC").ToUpper()))).Replace("-", "");
            if (!string.Equals(validateCode, expected, StringComparison.OrdinalIgnoreCase)) return "验证码错误";
            XmlNode enterprise = _data.SelectSingleNode("//Enterprise[@LockNo=" + XPathLiteral(assId) + "]");
            if (enterprise == null) return "未查询到该加密锁对应的企业信息";
            return enterprise.SelectSingleNode("NewDataSet").OuterXml;
        }

        private static string XPathLiteral(string value)
        {
            return value.Contains("'") ? "\"" + value + "\"" : "'" + value + "'";
        }

        private static string SecurityElementEscape(string value)
        {
            return System.Security.SecurityElement.Escape(value);
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
