/*
 * Shows, in a form hosting a WebBrowser control, the details UsbKeyBLL reports for the selected
 * key type. On load the form navigates to 加密锁信息.html in the zb or tb host directory. When the
 * top-level document is complete it hooks the page's ACAD_Btn click, writes a payload built by
 * SerialValueFromXml into ACAD_Txt and "initdata" into ACAD_Cmd, and then calls the page's
 * OnNetDialog script. The click handler looks the two inputs up again and reads the command and
 * text back from the page.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;




using DevExpress.XtraEditors;

namespace ZBTools
{
    public class FrmCA : XtraForm
    {
        private WebBrowser WebMain;
        private HtmlDocument g_htmlDoc = null;

        /// <summary>
        /// Left at 错误类型, it makes SerialValueFromXml pick the type from the keys present; the
        /// two-argument constructor can preset it.
        /// </summary>
        public BLL.CommonBLL.KeyType _keyType = BLL.CommonBLL.KeyType.错误类型;

        /// <summary>
        /// 设置当前加密锁的网页strWebBtn1节点，
        /// </summary>
        private HtmlElement g_WebBtnClose = null;
        private HtmlElement g_Text_AcadCmd = null;
        private HtmlElement g_Text_AcadTxt = null;
        private string g_strWebRoot = string.Empty;
        /// <summary>
        /// Selects the zb host directory instead of the tb one when loading the page; the
        /// parameterless constructor leaves it false.
        /// </summary>
        private bool _isZB = false;

        private System.ComponentModel.IContainer components = null;


        public FrmCA()
        {
            InitializeComponent();
            
            
        }

        public FrmCA(bool isZB, BLL.CommonBLL.KeyType keyType)
        {
            InitializeComponent();
            _isZB = isZB;
            _keyType = keyType;
        }

        #region 网页事件

        private void FrmCA_Load(object sender, EventArgs e)
        {
            string strPath = _isZB ? BLL.FileBLL.GetZBDstUrlPath("加密锁信息.html") : BLL.FileBLL.GetTBDstUrlPath("加密锁信息.html");
            WebMain.Navigate(strPath);
        }

        private void WebMain_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted also fires for each frame; comparing the event's URL with the
            // browser's own URL and checking ReadyState lets the setup run only once the top-level
            // page has finished.
            if (e.Url.ToString() != WebMain.Url.ToString()) return;

            if (WebMain.ReadyState != WebBrowserReadyState.Complete) return;
            g_htmlDoc = this.WebMain.Document;
            HtmlElement acadBtn = g_htmlDoc.All["ACAD_Btn"];
            if (acadBtn != null)
            {
                g_WebBtnClose = acadBtn;
                acadBtn.Click += new HtmlElementEventHandler(HtmlBtnClose_Click);
                acadBtn.SetAttribute("value", "ACAD_Btn_Catch");
                g_Text_AcadCmd = g_htmlDoc.All["ACAD_Cmd"];
                g_Text_AcadTxt = g_htmlDoc.All["ACAD_Txt"];
                
                // Both values are written before OnNetDialog is invoked so the script can read
                // them when it runs; the page is expected to define ACAD_Txt and ACAD_Cmd whenever
                // it defines ACAD_Btn.
                string strVal = SerialValueFromXml();
                g_Text_AcadTxt.SetAttribute("value", strVal);
                g_Text_AcadCmd.SetAttribute("value", "initdata");
                g_htmlDoc.InvokeScript("OnNetDialog");
                OnUrlPageLoad(g_htmlDoc.Url.ToString());
            }
        }

        /// <summary>
        /// AxWebOK事件回调
        /// </summary>
        /// <note>
        /// CS                                      JavaScript
        /// TestWebCallCS(str1,str2);     function TestWebCallCS(str3,str4)
        /// 将在网页上查找object节点，修改节点的value属性值为str1
        /// StrCmd->AcadCmd
        /// StrTxt->AcadTxt
        /// </note>
        private void HtmlBtnClose_Click(object sender, HtmlElementEventArgs Args)
        {
            g_htmlDoc = this.WebMain.Document;
            string surl = g_htmlDoc.Url.ToString().ToLower();
            // IndexOf > 0 needs a match after the first character, which any full URL gives. A URL
            // containing doc/mainfrm.aspx keeps the top document. One containing only mainfrm.aspx
            // switches to the banner frame's document when that frame exists and otherwise stays
            // on the top document.
            if (surl.IndexOf("doc/mainfrm.aspx") > 0)
            {
                //先在自身document查找节点
            }
            else if (surl.IndexOf("mainfrm.aspx") > 0)
            {
                //再到banner框架下查找节点
                if (null != g_htmlDoc.Window.Frames["banner"])
                    g_htmlDoc = g_htmlDoc.Window.Frames["banner"].Document;
            }
            g_Text_AcadCmd = g_htmlDoc.All["ACAD_Cmd"];
            g_Text_AcadTxt = g_htmlDoc.All["ACAD_Txt"];

            string sCmd = string.Empty;
            string sTxt = string.Empty;
            // Returns without action when the chosen document lacks either input, so a click on a
            // page without them does nothing.
            if (null == g_Text_AcadTxt || null == g_Text_AcadCmd) return;
            sCmd = g_Text_AcadCmd.GetAttribute("value");
            sTxt = g_Text_AcadTxt.GetAttribute("value");
            switch (sCmd.ToLower())
            {
                //webApp OnCommand
                case "onopenproject":

                    break;
            }
        }

        private void OnUrlPageLoad(string strUrl)
        {
            if (strUrl.IndexOf("招标文件基本信息.html") > 0)
            {
            }
        }

        #endregion 网页事件

        /// <summary>
        /// 加载网页表头信息
        /// </summary>
        private string SerialValueFromXml()
        {
            ArrayList nameArrayList = new ArrayList();
            ArrayList valueArrayList = new ArrayList();

            DataTable tb = new DataTable();
            tb.Columns.Add("Name", typeof(string));
            tb.Columns.Add("Value", typeof(string));

            //查找KeyType
            if (_keyType == BLL.CommonBLL.KeyType.错误类型)
            {
                //优先级顺序 CA锁，电子营业执照
                string SelCertOperNo = BLL.UsbKeyBLL.GetSelCertOperNo(BLL.CommonBLL.KeyType.CA锁);
                if (SelCertOperNo != "")
                {
                    _keyType = BLL.CommonBLL.KeyType.CA锁;
                }
                else
                {
                    SelCertOperNo = BLL.UsbKeyBLL.GetSelCertOperNo(BLL.CommonBLL.KeyType.电子营业执照);
                    if (SelCertOperNo != "")
                    {
                        _keyType = BLL.CommonBLL.KeyType.电子营业执照;
                    }
                }
            }

            // The form's window handle, widened to 64 bits, goes to the two calls that read the
            // unit name and validity date.
            System.Int64 lHWND = base.Handle.ToInt64();
            string[] strTemp = { "锁号", "投标人名称", "有效期" };

            // Each label in strTemp pairs with the value at the same index, giving three
            // Name/Value rows.
            string[] strValue = { BLL.UsbKeyBLL.GetSelCertOperNo(_keyType),
                                    BLL.UsbKeyBLL.GetCertUnitName(_keyType,lHWND),                    
                                    BLL.UsbKeyBLL.GetCertValidDate(_keyType,lHWND)
                                    };
            for (int i = 0; i < strTemp.Length; i++)
            {
                DataRow dr = tb.NewRow();
                dr["Name"] = strTemp[i];
                dr["Value"] = strValue[i];
                tb.Rows.Add(dr);
            }

            // Json.NET writes a DataTable as an array of row objects, for example
            // [{"Name":"锁号","Value":"..."},...].
            string str_dataTable = Newtonsoft.Json.JsonConvert.SerializeObject(tb);
            nameArrayList.Add("加密锁信息");
            valueArrayList.Add(str_dataTable);

            StringBuilder sbJava = new StringBuilder();
            for (int j = 0; j < nameArrayList.Count; j++)
            {
                // Each name is joined to its value by a backspace character and pairs are
                // separated by a form feed; with the single pair here the result is "加密锁信息", a
                // backspace, then the JSON, with no form feed.
                if (sbJava.Length > 0)
                    sbJava.Append("\f");
                sbJava.Append(nameArrayList[j].ToString()).Append("\b").Append(valueArrayList[j].ToString());
            }
            return sbJava.ToString();
        }

        #region

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.WebMain = new System.Windows.Forms.WebBrowser();

            this.SuspendLayout();

            // webMain
            this.WebMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebMain.Location = new System.Drawing.Point(0, 0);
            this.WebMain.MinimumSize = new System.Drawing.Size(20, 20);
            this.WebMain.Name = "WebMain";
            this.WebMain.Size = new System.Drawing.Size(514, 343);
            this.WebMain.TabIndex = 1;
            this.WebMain.Url = new System.Uri("", System.UriKind.Relative);
            this.WebMain.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.WebMain_DocumentCompleted);

            // FrmCA
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(514, 343);
            this.Controls.Add(this.WebMain);
            this.Name = "FrmCA";
            this.Text = "查看加密锁信息";
            this.Load += new System.EventHandler(this.FrmCA_Load);
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        #endregion
    }
}
