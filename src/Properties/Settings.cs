/*
 * Service addresses read through ApplicationSettingsBase. Each property looks up its key in the
 * host program's configuration and falls back to its DefaultSettingValue when the key is absent.
 * The properties are application-scoped and have no setters, so these addresses cannot be changed
 * at run time.
 */
namespace ZBTools.Properties
{
    /// <summary>
    /// 程序调用的服务地址。默认值为原代码中的地址，可在宿主程序的 .config（applicationSettings/ZBTools.Properties.Settings）中改写。
    /// </summary>
    [global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so it is thread-safe; Default always returns
        /// that same instance.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>诚信库设计服务 ServiceSJ.asmx</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.10/QyWebService/ServiceSJ.asmx")]
        public string ServiceSJUrl
        {
            // The indexer key must match the property name, or it throws
            // SettingsPropertyNotFoundException.
            get { return ((string)(this["ServiceSJUrl"])); }
        }

        /// <summary>诚信库勘察服务 ServiceKC.asmx</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.10/QyWebService/ServiceKC.asmx")]
        public string ServiceKCUrl
        {
            get { return ((string)(this["ServiceKCUrl"])); }
        }

        /// <summary>电子证照接口根地址</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.20:9090")]
        public string ApiBaseUrl
        {
            get { return ((string)(this["ApiBaseUrl"])); }
        }
    }
}
