/*
 * Plain holder for the SMTP host, port and login used when sending mail.
 */
namespace ZBTools.Model
{
    /// <summary>
    /// 发送邮件的SMTP设置
    /// </summary>
    public class SMTPSettingsModel
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
    }
}
