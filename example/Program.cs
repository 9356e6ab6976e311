using System;
using System.Windows.Forms;
using DevExpress.XtraNavBar;
using ZBTools.BLL;

namespace Example
{
    /// <summary>
    /// ZBTools 的示例：显示插入的加密锁的锁号、持有单位与有效期，并按 kcsj_tb.xml 建立投标文件树。
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string template = args.Length > 0 ? args[0] : "设计";
            Console.WriteLine("锁号：" + UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.CA锁));
            Console.WriteLine("投标人名称：" + UsbKeyBLL.GetCertUnitName(CommonBLL.KeyType.CA锁, 0));
            Console.WriteLine("有效期：" + UsbKeyBLL.GetCertValidDate(CommonBLL.KeyType.CA锁, 0));

            var bll = new TBBLL();
            var project = bll.InitProjectModel();
            project.TempDir = System.IO.Path.GetTempPath();
            var tree = new TreeView();
            bll.BindTBFileTree(tree, FileBLL.GetTBXmlTemplatePath(), false, new NavBarGroup(), project, template, false, false);
            Console.WriteLine("投标文件树（" + template + "）：");
            Print(tree.Nodes, "  ");
        }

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
