/*
 * Sends HTML mail through SMTP with settings taken from an SMTPSettingsModel, one message per
 * recipient. Each SendMail overload builds a client with GetSmtpClient and uses GetMailMessages to
 * turn the recipient list into separate messages, with the account as sender. It then attaches the
 * same content to each message and sends them in order. The overloads differ only in where the
 * attachment comes from: file paths, a byte array or a caller's MemoryStream. Every overload
 * catches any exception, copies its message into errorMessage and returns false instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.IO;

namespace ZBTools.BLL
{
    public static class Email
    {
        /// <summary>
        /// 邮件发送
        /// </summary>
        private static SmtpClient GetSmtpClient(ZBTools.Model.SMTPSettingsModel model)
        {
            // The account and password are the credentials; Mono's SmtpClient does not support
            // UseDefaultCredentials = true, which these credentials replaced anyway.
            SmtpClient client = new SmtpClient()
                                {
                                    DeliveryMethod = SmtpDeliveryMethod.Network,
                                    Host = model.Host,
                                    Port = model.Port,
                                    Credentials = new System.Net.NetworkCredential(model.Account, model.Password)
                                };
            return client;
        }

        /// <summary>
        /// 邮件发送
        /// </summary>
        private static MailMessage[] GetMailMessages(string mailFrom, string MailsTo, string Mailtitle, string MailBody)
        {
            var ret = new System.Collections.Generic.List<MailMessage>(64);
            string[] s = MailsTo.Split(';');
            if (s == null || s.Length <= 1)
            {
                s = MailsTo.Split('；');
            }
            foreach (string mail in s)
            {
                // Each address gets its own message with a single To entry, so recipients do not
                // see one another's address, and the address doubles as its own display name.
                MailMessage mailMsg = new MailMessage();
                mailMsg.From = new MailAddress(mailFrom, mailFrom, System.Text.Encoding.UTF8); //发送人
                mailMsg.To.Add(new MailAddress(mail, mail));
                mailMsg.Subject = Mailtitle;
                mailMsg.BodyEncoding = System.Text.Encoding.UTF8;
                // Only the exact spelling "<BR >" is turned into two self-closed breaks; "<br>" or
                // "<BR>" stay as they are. The body goes out as UTF-8 HTML.
                mailMsg.Body = MailBody.Replace("<BR >", "<BR /><BR />");
                mailMsg.IsBodyHtml = true;

                ret.Add(mailMsg);
            }
            return ret.ToArray();
        }

        /// <summary>
        /// 邮件发送
        /// </summary>
        public static bool SendMail(ZBTools.Model.SMTPSettingsModel model, string MailsTo, string Mailtitle, string MailBody, string attachmentPath, out string errorMessage)
        {
            try
            {
                // Assigned first because an out parameter must be set on every path; it stays
                // empty when all sends succeed.
                errorMessage = "";
                //收件人邮箱，收件人姓名
                SmtpClient mailClient = GetSmtpClient(model);
                MailMessage[] mailMsgs = GetMailMessages(model.Account, MailsTo, Mailtitle, MailBody);
                // Messages go out one by one. If a later send fails, earlier recipients already
                // have theirs, yet the method returns false. Each message and its attachments are
                // disposed after its send, which closes the attachment files (Mono's
                // MailMessage.Dispose leaves the attachments open).
                foreach (MailMessage msg in mailMsgs)
                using (msg)
                using (msg.Attachments)
                {
                    //增加附件
                    if (!string.IsNullOrEmpty(attachmentPath))
                    {
                        // Paths are separated by '|'. Empty segments, such as one after a trailing
                        // '|', and paths that do not exist are skipped without notice, so
                        // "a.pdf|missing.doc" sends only a.pdf. The files are opened again for
                        // every recipient because each message gets its own Attachment objects.
                        string[] attachments = attachmentPath.Split('|');
                        foreach (string attachment in attachments)
                        {

                            if (!string.IsNullOrEmpty(attachment) && File.Exists(attachment))
                            {
                                Attachment attach = new System.Net.Mail.Attachment(attachment);
                                msg.Attachments.Add(attach);
                            }
                        }
                    }

                    //发送内容
                    mailClient.Send(msg);
                }
                
                // Reached only when every Send returned without throwing.
                return true;

            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 邮件发送
        /// </summary>
        public static bool SendMail(ZBTools.Model.SMTPSettingsModel model, string MailsTo, string Mailtitle, string MailBody, byte[] attachment, string attachmentName, out string errorMessage)
        {
            try
            {
                errorMessage = "";
                //收件人邮箱，收件人姓名
                SmtpClient mailClient = GetSmtpClient(model);
                MailMessage[] mailMsgs = GetMailMessages(model.Account, MailsTo, Mailtitle, MailBody);
                foreach (MailMessage msg in mailMsgs)
                {
                    //增加附件
                    if (attachment != null && attachment.Length > 0)
                    {
                        // A fresh stream over the same array is made for each message, so each
                        // attachment starts reading at position zero and is disposed once its
                        // message has been sent.
                        MemoryStream ms = new MemoryStream(attachment);
                        try
                        {
                            Attachment attach = new System.Net.Mail.Attachment(ms, attachmentName);
                            // UTF-8 name encoding lets a non-ASCII attachmentName, such as a
                            // Chinese file name, survive in the MIME header.
                            attach.NameEncoding = System.Text.Encoding.UTF8;
                            msg.Attachments.Add(attach);

                            //发送内容
                            mailClient.Send(msg);
                            ms.Close();
                        }
                        finally
                        {
                              if (ms != null) ms.Dispose();
                        }
                    }
                    else
                    {
                        //发送内容
                        mailClient.Send(msg);
                    }

                }

                return true;

            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public static bool SendMail(ZBTools.Model.SMTPSettingsModel model, string MailsTo, string Mailtitle, string MailBody, System.IO.MemoryStream attachment, string attachmentName, out string errorMessage)
        {
            try
            {
                errorMessage = "";
                //收件人邮箱，收件人姓名
                SmtpClient mailClient = GetSmtpClient(model);
                MailMessage[] mailMsgs = GetMailMessages(model.Account, MailsTo, Mailtitle, MailBody);
                foreach (MailMessage msg in mailMsgs)
                {
                    //增加附件
                    if (attachment != null && attachment.Length > 0)
                    {
                        // One stream serves every message. A Send reads it to the end, so the
                        // position is rewound before each new Attachment is built over it; with
                        // three recipients the same bytes are read three times.
                        attachment.Position = 0;
                        Attachment attach = new System.Net.Mail.Attachment(attachment, attachmentName);
                        msg.Attachments.Add(attach);
                    }

                    //发送内容
                    mailClient.Send(msg);

                }

                return true;

            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
            finally
            {
                // The caller's stream is disposed here whether sending succeeded or failed, so the
                // caller hands over ownership and must not use it afterwards.
                if (attachment != null)
                    attachment.Dispose();
            }
        }
    }
}
