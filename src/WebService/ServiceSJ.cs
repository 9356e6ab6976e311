/*
 * Client for the SJ service: it makes the same calls as the base class, and reads its endpoint URL
 * from ServiceSJUrl each time an instance is constructed.
 */
using System.Web.Services;

namespace ZBTools.SJTB
{
    /// <summary>
    /// 诚信库设计服务 ServiceSJ.asmx 的客户端代理，地址取自设置 ServiceSJUrl。
    /// </summary>
    [WebServiceBinding(Name = "ServiceSJSoap", Namespace = "http://tempuri.org/")]
    public class ServiceSJ : ZBTools.WebService.CreditServiceClient
    {
        public ServiceSJ() : base(global::ZBTools.Properties.Settings.Default.ServiceSJUrl)
        {
        }
    }
}
