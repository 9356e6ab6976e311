// 替身：DevExpress.XtraEditors.XtraForm，即普通的 WinForms 窗体。
namespace DevExpress.XtraEditors
{
    public class XtraForm : System.Windows.Forms.Form
    {
    }
}
