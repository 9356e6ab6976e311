/*
 * Prints the CA lock's serial, holder and expiry first, then branches on the first argument. With
 * "诚信库" it validates the lock's unit and, only if that succeeds, prints one fetched value per
 * name. With "邮件" it sends one message and prints the result. With any other value, or with no
 * argument (which gives "设计"), it builds the bid-file tree for that mode into an off-screen
 * TreeView and prints it depth-first.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraNavBar;
using ZBTools.BLL;

namespace Example
{
    /// <summary>
    /// ZBTools 的示例：显示插入的加密锁的锁号、持有单位与有效期，并按 kcsj_tb.xml 建立投标文件树；
    /// 参数“诚信库”时向诚信库核对锁中单位并列出取回的值（地址见 Example.exe.config）；
    /// 参数“邮件 收件人 [附件|附件]”时经 127.0.0.1:8025 的 SMTP 服务发送一封信。
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "设计";
            // With no lock inserted, each of these three lines prints an empty value, because the
            // getters turn a missing lock into "".
            Console.WriteLine("锁号：" + UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.CA锁));
            Console.WriteLine("投标人名称：" + UsbKeyBLL.GetCertUnitName(CommonBLL.KeyType.CA锁, 0));
            Console.WriteLine("有效期：" + UsbKeyBLL.GetCertValidDate(CommonBLL.KeyType.CA锁, 0));
            var bll = new TBBLL();
            if (mode == "诚信库")
            {
                // On failure the out text is printed as the reason. On success the same text is
                // the input that GetCertUnitValues reads.
                bool valid = bll.VaildateCertUnit(CommonBLL.KeyType.CA锁, "设计", out string xml);
                Console.WriteLine("VaildateCertUnit：" + valid + (valid ? "" : "（" + xml + "）"));
                if (!valid) return;
                string[] names = { "投标人名称", "加密锁锁号", "投标人统一社会信用代码", "投标人地址", "法定代表人姓名", "资质等级表", "业绩资料表", "监理人员表" };
                // The defaults array holds one empty string per name, so it lines up index by
                // index with names.
                string[] values = bll.GetCertUnitValues(names, xml, names.Select(n => "").ToArray(), CommonBLL.KeyType.CA锁, 0);
                for (int i = 0; i < names.Length; i++) Console.WriteLine(names[i] + "：" + values[i]);
                return;
            }
            if (mode == "邮件")
            {
                var smtp = new ZBTools.Model.SMTPSettingsModel { Host = "127.0.0.1", Port = 8025, Account = "zbtools@localhost", Password = "" };
                // args[1] must be present, or indexing it throws. A third argument, if given, is
                // passed on as the attachment list.
                bool sent = Email.SendMail(smtp, args[1], "ZBTools 示例邮件", "投标文件已生成。<BR >请查收附件。", args.Length > 2 ? args[2] : "", out string error);
                Console.WriteLine("SendMail：" + sent + " " + error);
                return;
            }

            var project = bll.InitProjectModel();
            // TempDir must be set on the fresh project model before the tree is built from it.
            project.TempDir = System.IO.Path.GetTempPath();
            var tree = new TreeView();
            bll.BindTBFileTree(tree, FileBLL.GetTBXmlTemplatePath(), false, new NavBarGroup(), project, mode, false, false);
            Console.WriteLine("投标文件树（" + mode + "）：");
            Print(tree.Nodes, "  ");
        }

        /// <summary>
        /// Depth-first print that adds two spaces of indent for each tree level.
        /// </summary>
        private static void Print(TreeNodeCollection nodes, string indent)
        {
            foreach (TreeNode node in nodes)
            {
                Console.WriteLine(indent + node.Text);
                Print(node.Nodes, indent + "  ");
            }
        }
    }
}
