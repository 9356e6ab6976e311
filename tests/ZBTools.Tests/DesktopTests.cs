/*
 * Tests helpers that change machine-wide state: file-type registration under HKEY_CLASSES_ROOT, an
 * INI read from below the folder named by the windir variable, the UAC consent value under
 * HKEY_LOCAL_MACHINE, and Email.SendMail sent to a local SmtpListener. Each test undoes its
 * registry or environment changes in a finally block, so the tests need rights to write those
 * hives. The mail tests inspect the raw messages the listener stores as recipient and message-text
 * pairs, which also shows how many messages were sent and in what order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using ZBTools.BLL;
using ZBTools.Model;

namespace ZBTools.Tests
{
    /// <summary>文件类型注册、INI 版本检查、UAC、邮件发送</summary>
    public class DesktopTests
    {
        [Fact]
        public void WriteApp_RegistersFourFileTypesAndWritesMarker()
        {
            // WriteApp skips registration while the yzf.txt marker exists in the startup folder,
            // so the marker is deleted first to make it register.
            string marker = Path.Combine(Application.StartupPath, "yzf.txt");
            File.Delete(marker);
            try
            {
                CommonBLL.WriteApp();
                string tools = Path.Combine(Application.StartupPath, "ZBTools.exe");
                // The open command quotes both the executable path and %1, so paths containing
                // spaces each arrive as a single argument.
                using (RegistryKey cmd = Registry.ClassesRoot.OpenSubKey(@"YD_ZBTools.YJZF\Shell\Open\Command"))
                    Assert.Equal("\"" + tools + "\" \"%1\"", cmd.GetValue(""));
                using (RegistryKey cmd = Registry.ClassesRoot.OpenSubKey(@"YD_TBTools.nKSNTF\Shell\Open\Command"))
                    Assert.Equal("\"" + Path.Combine(Application.StartupPath, "MireRia.exe") + "\" \"%1\"", cmd.GetValue(""));
                // All four extensions must list their ProgID under OpenWithProgids.
                foreach (var (ext, progId) in new[] { (".YJZF", "YD_ZBTools.YJZF"), (".YJCF", "YD_ZBTools.YJCF"), (".YDTF", "YD_TBTools.YDTF"), (".nKSNTF", "YD_TBTools.nKSNTF") })
                    using (RegistryKey open = Registry.ClassesRoot.OpenSubKey(ext + @"\OpenWithProgids"))
                        Assert.Contains(progId, open.GetValueNames());
                Assert.Contains("删除本文件，重新注册文件类型", File.ReadAllText(marker));

                // 已有标记文件时不再注册
                Registry.ClassesRoot.DeleteSubKeyTree(".YJZF");
                CommonBLL.WriteApp();
                Assert.Null(Registry.ClassesRoot.OpenSubKey(".YJZF"));
            }
            finally
            {
                // Passing false makes the delete ignore keys that are missing, so cleanup succeeds
                // even when the test stopped part-way or .YJZF had already been removed.
                foreach (string key in new[] { "YD_ZBTools.YJZF", "YD_ZBTools.YJCF", "YD_TBTools.YDTF", "YD_TBTools.nKSNTF", ".YJZF", ".YJCF", ".YDTF", ".nKSNTF" })
                    Registry.ClassesRoot.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void IsOcxVersionEqual_ReadsIniUnderWindir()
        {
            // windir points at an empty temporary folder, so the lookup reads only the file
            // written below; before System32 exists, the check returns false.
            string windir = TestEnv.NewTempDir();
            string old = Environment.GetEnvironmentVariable("windir");
            Environment.SetEnvironmentVariable("windir", windir);
            try
            {
                Assert.False(CommonBLL.IsOcxVersionEqual("2.3"));
                Directory.CreateDirectory(Path.Combine(windir, "System32"));
                File.WriteAllText(Path.Combine(windir, "System32", "NjEptFileVersion.ini"), "[Other]\r\nOcxVersion=9.9\r\n[ServerSetting]\r\n; 版本\r\nOcxVersion = 2.3.1.5\r\n");
                Assert.True(CommonBLL.IsOcxVersionEqual("2.3.1.5"));
                Assert.False(CommonBLL.IsOcxVersionEqual("9.9"));
                File.WriteAllText(Path.Combine(windir, "System32", "NjEptFileVersion.ini"), "[ServerSetting]\r\nOther=1\r\n");
                // When the key is missing from the section, even an empty expected version gives
                // false, so a missing value is not treated as empty.
                Assert.False(CommonBLL.IsOcxVersionEqual(""));
            }
            finally
            {
                Environment.SetEnvironmentVariable("windir", old);
            }
        }

        [Fact]
        public void IsUacOpen_ReadsConsentPromptBehaviorAdmin()
        {
            const string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
            try
            {
                // This first check expects the value to be absent, and absent reads as off; after
                // that, 5 reads as on and 0 as off.
                Assert.False(CommonBLL.IsUacOpen());
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key)) k.SetValue("ConsentPromptBehaviorAdmin", 5, RegistryValueKind.DWord);
                Assert.True(CommonBLL.IsUacOpen());
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key)) k.SetValue("ConsentPromptBehaviorAdmin", 0, RegistryValueKind.DWord);
                Assert.False(CommonBLL.IsUacOpen());
            }
            finally
            {
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key)) k.DeleteValue("ConsentPromptBehaviorAdmin", false);
            }
        }

        /// <summary>
        /// Every message goes to the listener's port on loopback, and the account doubles as the
        /// From address checked below.
        /// </summary>
        private static SMTPSettingsModel Model(SmtpListener smtp) => new SMTPSettingsModel { Host = "127.0.0.1", Port = smtp.Port, Account = "sender@zbtools.test", Password = "secret" };

        /// <summary>
        /// Non-ASCII attachment names are looked for in the raw message as the Base64 of their
        /// UTF-8 bytes.
        /// </summary>
        private static string Base64Name(string name) => Convert.ToBase64String(Encoding.UTF8.GetBytes(name));

        [Fact]
        public void SendMail_PathsBytesAndStreamOneMessagePerRecipient()
        {
            using (var smtp = new SmtpListener())
            {
                string dir = TestEnv.NewTempDir();
                File.WriteAllText(Path.Combine(dir, "a.txt"), "附件一");
                File.WriteAllText(Path.Combine(dir, "b.txt"), "附件二");
                // The "||" creates an empty entry, and a path to a file that does not exist sits
                // between the two real files. Both must be skipped without making the send fail.
                string paths = Path.Combine(dir, "a.txt") + "||" + Path.Combine(dir, "没有.txt") + "|" + Path.Combine(dir, "b.txt");
                // Recipients are separated by semicolons, and each recipient gets a separate
                // message, sent in the order the addresses are listed.
                Assert.True(Email.SendMail(Model(smtp), "one@zbtools.test;two@zbtools.test", "投标通知", "第一行<BR >第二行", paths, out string error), error);
                Assert.Equal("", error);
                Assert.Equal(new[] { "one@zbtools.test", "two@zbtools.test" }, smtp.Messages.Select(m => m.Key));
                foreach (string raw in smtp.Messages.Select(m => m.Value))
                {
                    // Quotes and angle brackets are stripped so the check holds whichever display
                    // form the From header uses.
                    Assert.Contains("From: sender@zbtools.test", raw.Replace("\"", "").Replace("<", "").Replace(">", ""));
                    Assert.Contains("name=a.txt", raw.Replace("\"", ""));
                    Assert.Contains("name=b.txt", raw.Replace("\"", ""));
                }
                // After sending, the attachment files must no longer be held open.
                Assert.False(FileBLL.IsFileInUse(Path.Combine(dir, "a.txt")));

                smtp.Messages.Clear();
                // The full-width semicolon also separates recipients.
                Assert.True(Email.SendMail(Model(smtp), "three@zbtools.test；four@zbtools.test", "标书", "正文", new byte[] { 1, 2, 3 }, "投标文件.pdf", out error), error);
                Assert.Equal(new[] { "three@zbtools.test", "four@zbtools.test" }, smtp.Messages.Select(m => m.Key));
                Assert.All(smtp.Messages, m => Assert.Contains(Base64Name("投标文件.pdf"), m.Value));

                smtp.Messages.Clear();
                var stream = new MemoryStream(Encoding.UTF8.GetBytes("流附件"));
                Assert.True(Email.SendMail(Model(smtp), "five@zbtools.test", "标书", "正文", stream, "stream.txt", out error), error);
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("流附件")), smtp.Messages.Single().Value);
                // SendMail disposes the stream it is given, so setting Position afterwards throws.
                Assert.Throws<ObjectDisposedException>(() => stream.Position = 0);

                // 没有附件流时照样发给每个收件人
                smtp.Messages.Clear();
                Assert.True(Email.SendMail(Model(smtp), "six@zbtools.test;seven@zbtools.test", "标书", "正文", (MemoryStream)null, "stream.txt", out error), error);
                Assert.Equal(new[] { "six@zbtools.test", "seven@zbtools.test" }, smtp.Messages.Select(m => m.Key));
            }
        }

        [Fact]
        public void SendMail_BadAddressReturnsFalseWithMessage()
        {
            using (var smtp = new SmtpListener())
            {
                // A trailing semicolon leaves an empty address, and the whole call returns false.
                // The failure is reported through the out error text rather than as an exception.
                Assert.False(Email.SendMail(Model(smtp), "ok@zbtools.test;", "t", "b", "", out string error));
                Assert.NotEqual("", error);
                Assert.False(Email.SendMail(Model(smtp), "不是地址", "t", "b", new byte[0], "x", out error));
                Assert.NotEqual("", error);
            }
        }
    }
}
