/*
 * SOAP client base for the two credit-database services. The constructor sets the endpoint URL,
 * and GetJLQyAllInFo sends a document/literal wrapped call with four string parameters. Subclasses
 * supply only the URL and the binding name.
 */
using System.ComponentModel;
using System.Web.Services.Protocols;

namespace ZBTools.WebService
{
    /// <summary>
    /// 诚信库 Web 服务（ServiceSJ.asmx、ServiceKC.asmx）客户端代理的共同部分：GetJLQyAllInFo。
    /// </summary>
    [DesignerCategory("code")]
    public abstract class CreditServiceClient : SoapHttpClientProtocol
    {
        protected CreditServiceClient(string url)
        {
            this.Url = url;
        }

        [SoapDocumentMethod("http://tempuri.org/GetJLQyAllInFo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetJLQyAllInFo(string ValidateCode, string SoftName, string AssID, string QianMingPubliceKey)
        {
            // A server fault surfaces as a SoapException from Invoke; results[0] holds the
            // method's return value.
            object[] results = this.Invoke("GetJLQyAllInFo", new object[] { ValidateCode, SoftName, AssID, QianMingPubliceKey });
            return ((string)(results[0]));
        }
    }
}
