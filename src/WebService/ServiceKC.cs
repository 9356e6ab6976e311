/*
 * Client for the KC service: it makes the same calls as the base class, and reads its endpoint URL
 * from ServiceKCUrl each time an instance is constructed.
 */
using System.Web.Services;

namespace ZBTools.KCTB
{
    /// <summary>
    /// 诚信库勘察服务 ServiceKC.asmx 的客户端代理，地址取自设置 ServiceKCUrl。
    /// </summary>
    [WebServiceBinding(Name = "ServiceKCSoap", Namespace = "http://tempuri.org/")]
    public class ServiceKC : ZBTools.WebService.CreditServiceClient
    {
        public ServiceKC() : base(global::ZBTools.Properties.Settings.Default.ServiceKCUrl)
        {
        }
    }
}
