using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace ZBTools.KCTB
{
    /// <summary>
    /// 诚信库勘察服务 ServiceKC.asmx 的客户端代理（同 Web 引用生成的代理），地址取自设置 ServiceKCUrl。
    /// </summary>
    [WebServiceBinding(Name = "ServiceKCSoap", Namespace = "http://tempuri.org/")]
    [DesignerCategory("code")]
    public class ServiceKC : SoapHttpClientProtocol
    {
        public ServiceKC()
        {
            this.Url = global::ZBTools.Properties.Settings.Default.ServiceKCUrl;
        }

        [SoapDocumentMethod("http://tempuri.org/GetJLQyAllInFo", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetJLQyAllInFo(string ValidateCode, string SoftName, string AssID, string QianMingPubliceKey)
        {
            object[] results = this.Invoke("GetJLQyAllInFo", new object[] { ValidateCode, SoftName, AssID, QianMingPubliceKey });
            return ((string)(results[0]));
        }
    }
}
