/*
 * Fetches an organisation-information XML string for the selected certificate from one of two web
 * services, chosen by template name. GetQyXML hashes a wrapped certificate operator number into a
 * validation code and calls a generated service proxy. On any proxy failure it falls back to
 * HttpPostWebService, which posts the same fields as a form to the configured URL. Both paths wrap
 * the result in an outer xml element, but plain-text replies from the proxy are returned
 * unwrapped.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Web;
using System.Web.Security;
using System.Net;

namespace ZBTools.WebService
{
    public class QyService
    {
        /// <summary>
        /// Returns an empty string for an unrecognised template name. The first template name uses
        /// the SJ service, and the other two share the KC service.
        /// </summary>
        public static string GetQyXML(ZBTools.BLL.CommonBLL.KeyType keyType, string templateName)
        {
            if (templateName != "设计" && templateName != "勘察" && templateName != "检测")
            {
                MessageBox.Show("获取模板类型出错，请检查招标文件格式！");
                return "";
            }
            string softName = "样例";
            string shortName = "SAMPLE";
            string assid = ZBTools.BLL.UsbKeyBLL.GetSelCertOperNo(keyType);
            
            string key = "";
            // Example: assid "a12" gives "ABCa12SAMPLEABC", which is upper-cased to
            // "ABCA12SAMPLEABC" and then replaced by its MD5 hash in uppercase hex.
            string validatecode = "ABC" + assid + shortName + "ABC";
            validatecode = validatecode.ToUpper();

            try
            {
                validatecode = FormsAuthentication.HashPasswordForStoringInConfigFile(validatecode, "MD5");
            }
            catch (Exception ex)
            {
                // This inner message is the platform's text for an algorithm that is not
                // FIPS-validated, raised while the FIPS policy is enabled. The message shown tells
                // the user how to turn that policy off.
                if (ex.InnerException != null && ex.InnerException.Message == "此实现不是 Windows 平台 FIPS 验证的加密算法的一部分。")
                {
                    MessageBox.Show("获取诚信库验证码失败，请设置注册表项： HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Lsa\\FipsAlgorithmPolicy 找到Enabled，将值改为0即可！");
                }
                else
                {
                    MessageBox.Show("获取验证码失败，出错内容：" + ex.ToString());
                }
            }

            XmlDataDocument doc = new XmlDataDocument();

            if (templateName == "设计")
            {
                try
                {
                    ZBTools.SJTB.ServiceSJ sj = new ZBTools.SJTB.ServiceSJ();
                    string strInfo = sj.GetJLQyAllInFo(validatecode, softName, assid, key);

                    // A reply with no '<' cannot be XML, so it is passed back unwrapped for the
                    // caller to treat as plain text.
                    if (!strInfo.Contains("<"))
                    {
                        return strInfo;
                    }
                    doc.LoadXml(strInfo);
                }
                catch
                {
                    // Any proxy failure, including invalid XML in LoadXml, lands here. The decoded
                    // POST result is wrapped without parsing, so an empty result yields
                    // "<xml></xml>".
                    string url = ZBTools.Properties.Settings.Default.ServiceSJUrl;
                    string str = HttpPostWebService(url, "GetJLQyAllInFo", validatecode, assid);
                    return "<xml>" + str + "</xml>";
                }
            }
            else if (templateName == "勘察" || templateName == "检测")
            {
                try
                {
                    ZBTools.KCTB.ServiceKC kc = new ZBTools.KCTB.ServiceKC();

                    string strInfo = kc.GetJLQyAllInFo(validatecode, softName, assid, key);
                    if (!strInfo.Contains("<"))
                    {
                        return strInfo;
                    }
                    doc.LoadXml(strInfo);
                }
                catch
                {
                    string url = ZBTools.Properties.Settings.Default.ServiceKCUrl;
                    string str = HttpPostWebService(url, "GetJLQyAllInFo", validatecode, assid);
                    return "<xml>" + str + "</xml>";
                }
            }
     
            // The loaded document's OuterXml is nested under an extra xml root, matching the shape
            // of the fallback results.
            string xml = "<xml>" + doc.OuterXml + "</xml>";
            return xml;
        }

        /// <summary>
        /// Posts ValidateCode, SoftName, AssID and an empty QianMingPubliceKey as a URL-encoded
        /// form to url/method. Returns "" if the request stream or the response cannot be obtained.
        /// </summary>
        private static string HttpPostWebService(string url, string method, string ValidateCode, string AssID)
        {
            string strResult = string.Empty;
            string stringTemp = string.Empty;
            byte[] byteData = null;
            Stream stream = null;
            HttpWebRequest objRequest = null;
            HttpWebResponse objResponse = null;

            stringTemp = HttpUtility.UrlEncode("ValidateCode") + "="
                        + HttpUtility.UrlEncode(ValidateCode) + "&"
                        + HttpUtility.UrlEncode("SoftName") + "="
                        + HttpUtility.UrlEncode("样例") + "&"
                        + HttpUtility.UrlEncode("AssID") + "="
                        + HttpUtility.UrlEncode(AssID) + "&"
                        + HttpUtility.UrlEncode("QianMingPubliceKey") + "=";

            byteData = System.Text.Encoding.UTF8.GetBytes(stringTemp);
            objRequest = (HttpWebRequest)HttpWebRequest.Create(url + "/" + method);
            objRequest.Method = "POST";
            objRequest.ContentType = "application/x-www-form-urlencoded";
            objRequest.ContentLength = byteData.Length;
            try
            {
                stream = objRequest.GetRequestStream();
            }
            catch (Exception)
            {
                return "";
            }
            stream.Write(byteData, 0, byteData.Length);
            stream.Close();

            try
            {
                objResponse = (HttpWebResponse)objRequest.GetResponse();
            }
            catch (WebException)
            {
                return "";
            }
            // Reads the inner XML of the reply's root element and HTML-decodes it, so
            // entity-escaped markup inside a string element becomes real markup. Read or parse
            // errors propagate to the caller.
            Stream stReadData = objResponse.GetResponseStream();
            XmlTextReader xtrAll = new XmlTextReader(stReadData);
            xtrAll.MoveToContent();
            strResult = xtrAll.ReadInnerXml();

            objResponse.Close();
            xtrAll.Close();
            stReadData.Dispose();
            stReadData.Close();
            return HttpUtility.HtmlDecode(strResult);
        }
    }
}
