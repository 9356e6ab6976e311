/*
 * Drives the bid client's work. It fills WinForms trees for enterprise-info pages and bid-document
 * items, keeps an XML list of recent projects, merges credit-database XML with earlier JSON
 * selections, reads tender and Q&A files into parallel name/value ArrayLists, and checks a bid
 * before output. Output runs ValidateTBXml first, which writes TB.xml into the project's temp
 * folder, then generateTBFileNew, which zips that folder, encrypts and signs it through the
 * USB-key CryptoAgent, writes the .KSNTF file and decrypts it again as proof. The class keeps no
 * fields; state travels through the name/value lists, the ProjectModel paths and files under
 * TempDir.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZBTools.WebService;
using System.Windows.Forms;
using ZBTools.BLL;
using System.Net;
using Newtonsoft.Json;
using System.Xml;
using System.IO;
using System.Data;
using ICSharpCode.SharpZipLib.Zip;
using System.Xml.Serialization;
using ZBTools.Model;
using System.Collections;
using XmlTools;
using DevExpress.XtraNavBar;
using System.Drawing;
using CryptoKitLib;
using AxiWebPDF;
using ZBTools;

namespace ZBTools.BLL
{
    /// <summary>
    /// 投标客户端业务类
    /// </summary>
    public class TBBLL
    {

        #region 企业信息、文件树相关

        /// <summary>
        /// 绑定企业信息文件树
        /// </summary>
        /// <param name="tvwQyInfo"></param>
        public void BindQyInfoTree(TreeView tvwQyInfo, NavBarGroup navBarGroupQyInfo, bool isLhtTB, string ztUsbkeyNo,
            string lhtUsbkeyNo, string lhtUsbkeyNo2, string lhtUsbkeyNo3, string lhtUsbkeyNo4, string lhtUsbkeyNo5,
            string xmjlSource, int tbdwCount, CommonBLL.KeyType keyType, bool isLingtigong)
        {
            // Rebuilds the enterprise-info tree from scratch. Without a joint bid (isLhtTB false)
            // the lead unit's pages hang directly off the tree. With one, they go under a 主体单位
            // group and each joint member gets its own group, but a group is filled and shown only
            // when its key number equals the operator number of the selected certificate, so each
            // key holder sees only their own unit's pages. itemCount sizes the nav-bar group at
            // the end.
            tvwQyInfo.Nodes.Clear();
            // Starts at 1 and is bumped for every node created, including group nodes and nodes
            // that are never attached, so the height reflects every node built. Example, non-joint
            // and not zero-provision: start 1, then 企业信息, the unattached 主体单位 group and six pages
            // give 9, and 9 × 17 = 153.
            var itemCount = 1;

            var ztRootNode = new TreeNode() { };
            TreeNode treeNodeNew = new TreeNode();
            // The top 企业信息 node is always added first and at tree level; its Tag names the HTML
            // page opened on click. Leaf pages use image 1 and selected image 0, group nodes use 2
            // and 3.
            treeNodeNew.Text = "企业信息";
            treeNodeNew.Tag = "企业信息.html";
            treeNodeNew.ImageIndex = 1;
            treeNodeNew.SelectedImageIndex = 0;
            itemCount++;
            tvwQyInfo.Nodes.Add(treeNodeNew);

            TreeNode treeNodeNew2 = new TreeNode();
            // Group node for the lead unit. It is built in every case but only receives children,
            // and is only attached, when isLhtTB is true.
            treeNodeNew2.Text = "主体单位";
            treeNodeNew2.Tag = "";
            treeNodeNew2.ImageIndex = 2;
            treeNodeNew2.SelectedImageIndex = 3;
            itemCount++;
            // One group per joint member; each stays null unless created in the loop below, and
            // every later use tests for null first.
            TreeNode lhtRootNode = null;
            TreeNode lhtRootNode2 = null;
            TreeNode lhtRootNode3 = null;
            TreeNode lhtRootNode4 = null;
            TreeNode lhtRootNode5 = null;

            if (isLhtTB)
            {
                // tbdwCount includes the lead unit, so members run from 1 to tbdwCount − 1: a
                // count of 3 creates 联合体单位1 and 联合体单位2. A count of 1 or less creates none, and
                // only indexes 1 to 5 are handled, so a count above 6 adds no further groups.
                for (int i = 1; i < tbdwCount; i++)
                {
                    if (i == 1)
                    {
                        lhtRootNode = new TreeNode();
                        lhtRootNode.Text = "联合体单位1";
                        lhtRootNode.Tag = "";
                        lhtRootNode.ImageIndex = 2;
                        lhtRootNode.SelectedImageIndex = 3;
                        itemCount++;
                    }
                    else if (i == 2)
                    {
                        lhtRootNode2 = new TreeNode();
                        lhtRootNode2.Text = "联合体单位2";
                        lhtRootNode2.Tag = "";
                        lhtRootNode2.ImageIndex = 2;
                        lhtRootNode2.SelectedImageIndex = 3;
                        itemCount++;
                    }
                    else if (i == 3)
                    {
                        lhtRootNode3 = new TreeNode();
                        lhtRootNode3.Text = "联合体单位3";
                        lhtRootNode3.Tag = "";
                        lhtRootNode3.ImageIndex = 2;
                        lhtRootNode3.SelectedImageIndex = 3;
                        itemCount++;
                    }
                    else if (i == 4)
                    {
                        lhtRootNode4 = new TreeNode();
                        lhtRootNode4.Text = "联合体单位4";
                        lhtRootNode4.Tag = "";
                        lhtRootNode4.ImageIndex = 2;
                        lhtRootNode4.SelectedImageIndex = 3;
                        itemCount++;
                    }
                    else if (i == 5)
                    {
                        lhtRootNode5 = new TreeNode();
                        lhtRootNode5.Text = "联合体单位5";
                        lhtRootNode5.Tag = "";
                        lhtRootNode5.ImageIndex = 2;
                        lhtRootNode5.SelectedImageIndex = 3;
                        itemCount++;
                    }
                }
            }

            //主体
            treeNodeNew = new TreeNode();
            // 基本情况表 is the first lead-unit page in every mode.
            treeNodeNew.Text = "基本情况表";
            treeNodeNew.Tag = "基本信息.html";
            treeNodeNew.ImageIndex = 1;
            treeNodeNew.SelectedImageIndex = 0;
            itemCount++;
            // Each lead-unit page goes either under the 主体单位 group (joint bid) or straight onto
            // the tree; the same two-way placement repeats for every page that follows.
            if (isLhtTB)
            {
                treeNodeNew2.Nodes.Add(treeNodeNew);
            }
            else
            {
                tvwQyInfo.Nodes.Add(treeNodeNew);
            }

            // Zero-provision (isLingtigong) replaces the single 企业资质 page with two pages, 电子营业执照
            // and 电子企业资质; the joint-member blocks below apply the same switch.
            if (!isLingtigong)
            {
                treeNodeNew = new TreeNode();
                treeNodeNew.Text = "企业资质";
                treeNodeNew.Tag = "企业资质.html";
                treeNodeNew.ImageIndex = 1;
                treeNodeNew.SelectedImageIndex = 0;
                itemCount++;
                if (isLhtTB)
                {
                    treeNodeNew2.Nodes.Add(treeNodeNew);
                }
                else
                {
                    tvwQyInfo.Nodes.Add(treeNodeNew);
                }
            }
            else
            {
                treeNodeNew = new TreeNode();
                treeNodeNew.Text = "电子营业执照";
                treeNodeNew.Tag = "电子营业执照.html";
                treeNodeNew.ImageIndex = 1;
                treeNodeNew.SelectedImageIndex = 0;
                itemCount++;
                if (isLhtTB)
                {
                    treeNodeNew2.Nodes.Add(treeNodeNew);
                }
                else
                {
                    tvwQyInfo.Nodes.Add(treeNodeNew);
                }

                treeNodeNew = new TreeNode();
                treeNodeNew.Text = "电子企业资质";
                treeNodeNew.Tag = "电子企业资质.html";
                treeNodeNew.ImageIndex = 1;
                treeNodeNew.SelectedImageIndex = 0;
                itemCount++;
                if (isLhtTB)
                {
                    treeNodeNew2.Nodes.Add(treeNodeNew);
                }
                else
                {
                    tvwQyInfo.Nodes.Add(treeNodeNew);
                }
            }

            // Quality certificate, personnel and the two project pages follow in the same order
            // for the lead unit and for every member.
            treeNodeNew = new TreeNode();
            treeNodeNew.Text = "质量管理体系证书";
            treeNodeNew.Tag = "质量管理体系证书.html";
            treeNodeNew.ImageIndex = 1;
            treeNodeNew.SelectedImageIndex = 0;
            itemCount++;
            if (isLhtTB)
            {
                treeNodeNew2.Nodes.Add(treeNodeNew);
            }
            else
            {
                tvwQyInfo.Nodes.Add(treeNodeNew);
            }
            treeNodeNew = new TreeNode();
            treeNodeNew.Text = "主要人员";
            // The label is 主要人员 while the page opened is 项目总监.html; ValidateCustomPage also links
            // 项目总监.html and shows it as 主要人员.
            treeNodeNew.Tag = "项目总监.html";
            treeNodeNew.ImageIndex = 1;
            treeNodeNew.SelectedImageIndex = 0;
            itemCount++;
            if (isLhtTB)
            {
                treeNodeNew2.Nodes.Add(treeNodeNew);
            }
            else
            {
                tvwQyInfo.Nodes.Add(treeNodeNew);
            }
            treeNodeNew = new TreeNode();
            treeNodeNew.Text = "近年完成的类似项目情况";
            treeNodeNew.Tag = "近年完成的类似项目情况.html";
            treeNodeNew.ImageIndex = 1;
            treeNodeNew.SelectedImageIndex = 0;
            itemCount++;
            if (isLhtTB)
            {
                treeNodeNew2.Nodes.Add(treeNodeNew);
            }
            else
            {
                tvwQyInfo.Nodes.Add(treeNodeNew);
            }
            treeNodeNew = new TreeNode();
            treeNodeNew.Text = "正在设计和新承接的项目情况";
            treeNodeNew.Tag = "正在设计和新承接的项目情况.html";
            treeNodeNew.ImageIndex = 1;
            treeNodeNew.SelectedImageIndex = 0;
            itemCount++;
            if (isLhtTB)
            {
                treeNodeNew2.Nodes.Add(treeNodeNew);
            }
            else
            {
                tvwQyInfo.Nodes.Add(treeNodeNew);
            }

            // Operator number of the certificate currently selected for keyType. It decides which
            // member groups below get pages and which groups, the lead unit's included, are
            // attached to the tree.
            string selOperNo = UsbKeyBLL.GetSelCertOperNo(keyType);

            //联合体第一单位
            if (isLhtTB)
            {
                // The first member is filled only when its group exists and the selected key is
                // its key. Its pages reuse the lead unit's titles but open pages prefixed 联合体;
                // members 2 to 5 add their number before .html, e.g. 联合体基本信息2.html.
                if (lhtRootNode != null && selOperNo == lhtUsbkeyNo)
                {
                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "基本情况表";
                    treeNodeNew.Tag = "联合体基本信息.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode.Nodes.Add(treeNodeNew);

                    // Same zero-provision switch as for the lead unit, with the 联合体 page names.
                    if (!isLingtigong)
                    {
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "企业资质";
                        treeNodeNew.Tag = "联合体企业资质.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode.Nodes.Add(treeNodeNew);
                    }
                    else
                    {
                        // The member's electronic licence and qualification pages also carry the
                        // 联合体 prefix, so they open separate pages from the lead unit's.
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子营业执照";
                        treeNodeNew.Tag = "联合体电子营业执照.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode.Nodes.Add(treeNodeNew);

                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子企业资质";
                        treeNodeNew.Tag = "联合体电子企业资质.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode.Nodes.Add(treeNodeNew);
                    }

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "质量管理体系证书";
                    treeNodeNew.Tag = "联合体质量管理体系证书.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "主要人员";
                    treeNodeNew.Tag = "联合体项目总监.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "近年完成的类似项目情况";
                    treeNodeNew.Tag = "联合体近年完成的类似项目情况.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "正在设计和新承接的项目情况";
                    treeNodeNew.Tag = "联合体正在设计和新承接的项目情况.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode.Nodes.Add(treeNodeNew);
                }

                // Second member: same pages as member 1, each Tag suffixed with 2.
                if (lhtRootNode2 != null && selOperNo == lhtUsbkeyNo2)
                {
                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "基本情况表";
                    treeNodeNew.Tag = "联合体基本信息2.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode2.Nodes.Add(treeNodeNew);

                    if (!isLingtigong)
                    {
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "企业资质";
                        treeNodeNew.Tag = "联合体企业资质2.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode2.Nodes.Add(treeNodeNew);
                    }
                    else
                    {
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子营业执照";
                        treeNodeNew.Tag = "联合体电子营业执照2.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode2.Nodes.Add(treeNodeNew);

                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子企业资质";
                        treeNodeNew.Tag = "联合体电子企业资质2.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode2.Nodes.Add(treeNodeNew);
                    }

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "质量管理体系证书";
                    treeNodeNew.Tag = "联合体质量管理体系证书2.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode2.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "主要人员";
                    treeNodeNew.Tag = "联合体项目总监2.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode2.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "近年完成的类似项目情况";
                    treeNodeNew.Tag = "联合体近年完成的类似项目情况2.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode2.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "正在设计和新承接的项目情况";
                    treeNodeNew.Tag = "联合体正在设计和新承接的项目情况2.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode2.Nodes.Add(treeNodeNew);
                }

                // Third member: same pages, each Tag suffixed with 3.
                if (lhtRootNode3 != null && selOperNo == lhtUsbkeyNo3)
                {
                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "基本情况表";
                    treeNodeNew.Tag = "联合体基本信息3.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode3.Nodes.Add(treeNodeNew);

                    if (!isLingtigong)
                    {
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "企业资质";
                        treeNodeNew.Tag = "联合体企业资质3.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode3.Nodes.Add(treeNodeNew);
                    }
                    else
                    {
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子营业执照";
                        treeNodeNew.Tag = "联合体电子营业执照3.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode3.Nodes.Add(treeNodeNew);

                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子企业资质";
                        treeNodeNew.Tag = "联合体电子企业资质3.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode3.Nodes.Add(treeNodeNew);
                    }

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "质量管理体系证书";
                    treeNodeNew.Tag = "联合体质量管理体系证书3.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode3.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "主要人员";
                    treeNodeNew.Tag = "联合体项目总监3.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode3.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "近年完成的类似项目情况";
                    treeNodeNew.Tag = "联合体近年完成的类似项目情况3.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode3.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "正在设计和新承接的项目情况";
                    treeNodeNew.Tag = "联合体正在设计和新承接的项目情况3.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode3.Nodes.Add(treeNodeNew);
                }

                // Fourth member: same pages, each Tag suffixed with 4.
                if (lhtRootNode4 != null && selOperNo == lhtUsbkeyNo4)
                {
                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "基本情况表";
                    treeNodeNew.Tag = "联合体基本信息4.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode4.Nodes.Add(treeNodeNew);

                    if (!isLingtigong)
                    {
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "企业资质";
                        treeNodeNew.Tag = "联合体企业资质4.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode4.Nodes.Add(treeNodeNew);
                    }
                    else
                    {
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子营业执照";
                        treeNodeNew.Tag = "联合体电子营业执照4.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode4.Nodes.Add(treeNodeNew);

                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子企业资质";
                        treeNodeNew.Tag = "联合体电子企业资质4.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode4.Nodes.Add(treeNodeNew);
                    }

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "质量管理体系证书";
                    treeNodeNew.Tag = "联合体质量管理体系证书4.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode4.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "主要人员";
                    treeNodeNew.Tag = "联合体项目总监4.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode4.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "近年完成的类似项目情况";
                    treeNodeNew.Tag = "联合体近年完成的类似项目情况4.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode4.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "正在设计和新承接的项目情况";
                    treeNodeNew.Tag = "联合体正在设计和新承接的项目情况4.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode4.Nodes.Add(treeNodeNew);
                }

                // Fifth member: same pages, each Tag suffixed with 5.
                if (lhtRootNode5 != null && selOperNo == lhtUsbkeyNo5)
                {
                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "基本情况表";
                    treeNodeNew.Tag = "联合体基本信息5.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode5.Nodes.Add(treeNodeNew);

                    if (!isLingtigong)
                    {
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "企业资质";
                        treeNodeNew.Tag = "联合体企业资质5.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode5.Nodes.Add(treeNodeNew);
                    }
                    else
                    {
                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子营业执照";
                        treeNodeNew.Tag = "联合体电子营业执照5.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode5.Nodes.Add(treeNodeNew);

                        treeNodeNew = new TreeNode();
                        treeNodeNew.Text = "电子企业资质";
                        treeNodeNew.Tag = "联合体电子企业资质5.html";
                        treeNodeNew.ImageIndex = 1;
                        treeNodeNew.SelectedImageIndex = 0;
                        itemCount++;
                        lhtRootNode5.Nodes.Add(treeNodeNew);
                    }

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "质量管理体系证书";
                    treeNodeNew.Tag = "联合体质量管理体系证书5.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode5.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "主要人员";
                    treeNodeNew.Tag = "联合体项目总监5.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode5.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "近年完成的类似项目情况";
                    treeNodeNew.Tag = "联合体近年完成的类似项目情况5.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode5.Nodes.Add(treeNodeNew);

                    treeNodeNew = new TreeNode();
                    treeNodeNew.Text = "正在设计和新承接的项目情况";
                    treeNodeNew.Tag = "联合体正在设计和新承接的项目情况5.html";
                    treeNodeNew.ImageIndex = 1;
                    treeNodeNew.SelectedImageIndex = 0;
                    itemCount++;
                    lhtRootNode5.Nodes.Add(treeNodeNew);
                }
            }


            // Groups are attached only after they are filled. When the selected key matches
            // neither the lead unit nor any member, the tree holds only the 企业信息 node. Non-joint
            // bids skip this block because their pages were added directly.
            if (isLhtTB)
            {
                //主体
                if (selOperNo == ztUsbkeyNo)
                {
                    // Expanded before insertion so the key holder sees the unit's pages at once.
                    treeNodeNew2.Expand();
                    tvwQyInfo.Nodes.Add(treeNodeNew2);
                }

                //联合体
                if (lhtUsbkeyNo != null && selOperNo == lhtUsbkeyNo && lhtRootNode != null)
                {
                    lhtRootNode.Expand();
                    tvwQyInfo.Nodes.Add(lhtRootNode);
                }
                if (lhtUsbkeyNo2 != null && selOperNo == lhtUsbkeyNo2 && lhtRootNode2 != null)
                {
                    lhtRootNode2.Expand();
                    tvwQyInfo.Nodes.Add(lhtRootNode2);
                }
                if (lhtUsbkeyNo3 != null && selOperNo == lhtUsbkeyNo3 && lhtRootNode3 != null)
                {
                    lhtRootNode3.Expand();
                    tvwQyInfo.Nodes.Add(lhtRootNode3);
                }
                if (lhtUsbkeyNo4 != null && selOperNo == lhtUsbkeyNo4 && lhtRootNode4 != null)
                {
                    lhtRootNode4.Expand();
                    tvwQyInfo.Nodes.Add(lhtRootNode4);
                }
                if (lhtUsbkeyNo5 != null && selOperNo == lhtUsbkeyNo5 && lhtRootNode5 != null)
                {
                    lhtRootNode5.Expand();
                    tvwQyInfo.Nodes.Add(lhtRootNode5);
                }
            }

            // Keeps the tree out of the Tab order so keyboard focus skips it.
            tvwQyInfo.TabStop = false;
            // Nav-bar client height is 17 pixels per counted node.
            navBarGroupQyInfo.GroupClientHeight = itemCount * 17;
        }

        /// <summary>
        /// 绑定投标书项的文件树
        /// </summary>
        /// <param name="tbTree"></param>
        /// <param name="xmlTemplatePath"></param>
        public void BindTBFileTree(TreeView tbTree, string xmlTemplatePath, bool isLianheti, NavBarGroup navBarGroupTBFile
            , ProjectModel currentProject, string strTemplateName, bool isLingtigong, bool isPdfl)
        {
            // Builds the bid-document tree from the template's yide/filetree/item entries in
            // document order. Some entries are dropped by the bid's options, consecutive entries
            // sharing a group attribute are gathered under one group node, entries typed 设计方案 nest
            // under the 7．设计方案 node, and labels are renamed for survey and testing templates. Each
            // node's Name keeps its PDF path so SetSelectNode can find it later.
            XmlDataDocument xmldoc = new XmlDataDocument();
            xmldoc.Load(xmlTemplatePath);
            XmlNodeList nodeList = xmldoc.SelectNodes("yide/filetree/item");
            // Returns before clearing the tree, so a template with no items leaves the previous
            // tree as it was.
            if (nodeList == null || nodeList.Count == 0) return;
            tbTree.Nodes.Clear();
            TreeNode parentNode = null;
            // Counts every kept item plus every group node created; used for the nav-bar height at
            // the end.
            int itemCount = 0;
            // Holds the 7．设计方案 node once it has been seen, so later design-scheme items can be
            // nested under it.
            TreeNode shigongRoot = null;
            TreeNode nodeNew;
            foreach (XmlNode node in nodeList)
            {
                // The joint agreement item appears only for joint bids.
                if (node.Attributes["pdf"] != null && node.Attributes["pdf"].Value == "BiaoShu\\联合体协议书.pdf" && !isLianheti) { continue; }
                // The item named 6．资格审查资料 itself is never shown.
                if (node.Attributes["name"] != null && node.Attributes["name"].Value == "6．资格审查资料") { continue; }
                // Design templates drop the survey-equipment table.
                if (strTemplateName == "设计" && node.Attributes["name"] != null && node.Attributes["name"].Value == "（八）拟投入本项目的主要勘察设备表") { continue; }
                // The extra qualification scan item appears only for zero-provision bids.
                if (node.Attributes["name"] != null && node.Attributes["name"].Value == "（九）资格审查其他扫描件" && isLingtigong == false) { continue; }
                // The 定标材料 item appears only when evaluation and award are separated (isPdfl).
                // This test reads the name attribute directly, so every template item must carry
                // one.
                if (node.Attributes["name"].Value == "定标材料" && !isPdfl) { continue; }
                itemCount++;

                nodeNew = new TreeNode();
                //显示名称
                if (node.Attributes["name"] != null)
                    nodeNew.Text = node.Attributes["name"].Value;
                //点击后触发的地址
                if (node.Attributes["url"] != null)
                    nodeNew.Tag = node.Attributes["url"].Value;
                // Image indexes are optional attributes; a non-numeric value makes Convert.ToInt32
                // throw FormatException.
                if (node.Attributes["imageindex"] != null && !string.IsNullOrEmpty(node.Attributes["imageindex"].Value))
                    nodeNew.ImageIndex = Convert.ToInt32(node.Attributes["imageindex"].Value);
                if (node.Attributes["selectedimageindex"] != null && !string.IsNullOrEmpty(node.Attributes["selectedimageindex"].Value))
                    nodeNew.SelectedImageIndex = Convert.ToInt32(node.Attributes["selectedimageindex"].Value);
                //生成的PDF路径 --Name属性使用，用于匹配选择的节点
                if (node.Attributes["pdf"] != null)
                {
                    // Name keeps the relative PDF path, e.g. BiaoShu\联合体协议书.pdf; SetSelectNode
                    // compares against it.
                    nodeNew.Name = node.Attributes["pdf"].Value;
                    // Items marked up=1 are uploaded attachments. They turn green when the file
                    // already exists under TempDir; when missing, the optional joint agreement is
                    // blue and any other upload gets a fixed custom colour.
                    if (node.Attributes["up"] != null && node.Attributes["up"].Value == "1")
                    {
                        string strFilePath = Path.Combine(currentProject.TempDir, node.Attributes["pdf"].Value);
                        if (File.Exists(strFilePath))
                        {
                            nodeNew.ForeColor = Color.Green;
                        }
                        else
                        {
                            if (nodeNew.Text == "4．联合体协议书（如有）")
                            {
                                nodeNew.ForeColor = Color.Blue;
                            }
                            else
                            {
                                nodeNew.ForeColor = Color.FromArgb(16552279);
                            }
                        }
                    }
                }
                // 基本信息 has no PDF, so it gets its page name as Name to remain selectable through
                // SetSelectNode.
                if (nodeNew.Text == "基本信息")
                    nodeNew.Name = "基本信息.html";

                //父节点 用于分组显示
                if (node.Attributes["group"] != null && !string.IsNullOrEmpty(node.Attributes["group"].Value))
                {
                    // A new group node starts whenever the group text differs from the most recent
                    // group node, so grouping depends on adjacency: items of one group separated
                    // by another group's items produce two group nodes with the same text. The
                    // previous group is expanded before it is replaced.
                    if (parentNode == null || parentNode.Text != node.Attributes["group"].Value)
                    {
                        if (parentNode != null)
                            parentNode.Expand();
                        // Group nodes use images 2 and 3 and an empty Tag, so clicking them opens
                        // no page.
                        parentNode = new TreeNode(node.Attributes["group"].Value, 2, 3);
                        parentNode.Tag = "";
                        parentNode.Expand();
                        tbTree.Nodes.Add(parentNode);
                        itemCount++;
                    }
                    parentNode.Nodes.Add(nodeNew);
                }
                else
                {
                    // Remembered for nesting; this test sees the original text, before the survey
                    // and testing renames below.
                    if (nodeNew.Text == "7．设计方案")
                    {
                        shigongRoot = nodeNew;
                    }

                    // Design-scheme items are added to shigongRoot, so the template must list
                    // 7．设计方案 before them.
                    if (node.Attributes["itemtype"] != null && node.Attributes["itemtype"].Value == "设计方案")
                    {
                        shigongRoot.Nodes.Add(nodeNew);
                    }
                    else
                    {
                        tbTree.Nodes.Add(nodeNew);
                    }
                }

                // Renames run after the node has been placed, so they change only the label, not
                // grouping or nesting. Survey templates show 勘察费用清单 and 勘察纲要, testing templates
                // show the 检测 wording, other templates keep the design wording.
                if (strTemplateName == "勘察" && nodeNew.Text == "5．设计费用清单")
                {
                    nodeNew.Text = "5．勘察费用清单";
                }
                if (strTemplateName == "勘察" && nodeNew.Text == "7．设计方案")
                {
                    nodeNew.Text = "7．勘察纲要";
                }

                if (strTemplateName == "检测" && nodeNew.Text == "5．设计费用清单")
                {
                    nodeNew.Text = "5．检测费用清单";
                }
                if (strTemplateName == "检测" && nodeNew.Text == "7．设计方案")
                {
                    nodeNew.Text = "7．检测纲要";
                }
                if (strTemplateName == "检测" && nodeNew.Text == "（八）拟投入本项目的主要勘察设备表")
                {
                    nodeNew.Text = "（八）拟投入本项目的主要检测设备表";
                }

            }
            // The design-scheme parent and the last group are expanded after the loop; earlier
            // groups were expanded when replaced.
            if (shigongRoot != null)
            {
                shigongRoot.Expand();
            }
            if (parentNode != null)
                parentNode.Expand();
            tbTree.TabStop = false;
            // 15 pixels per counted item and group node; e.g. 12 items in 2 groups give 14 × 15 =
            // 210.
            navBarGroupTBFile.GroupClientHeight = itemCount * 15;
        }

        /// <summary>
        /// Colours top-level nodes by exact text: listed items get disabledNodeColor and every
        /// other top-level node is reset to black, replacing the colours BindTBFileTree set. Child
        /// nodes are not touched.
        /// </summary>
        public void DisableTreeNode(TreeView tbTree, List<string> disableItemList, Color disabledNodeColor)
        {
            foreach (TreeNode node in tbTree.Nodes)
            {
                if (disableItemList.Contains(node.Text))
                {
                    node.ForeColor = disabledNodeColor;
                }
                else
                {
                    node.ForeColor = Color.Black;
                }
            }

        }

        /// <summary>
        /// Removes top-level nodes whose text is in the list; children of group nodes are not
        /// inspected.
        /// </summary>
        public void RemoveTreeNode(TreeView tbTree, List<string> disableItemList)
        {
            foreach (TreeNode node in tbTree.Nodes)
            {
                if (disableItemList.Contains(node.Text))
                {
                    node.Remove();
                }
            }
        }

        /// <summary>
        /// Selects the first node whose PDF name and the url's file name contain one another.
        /// Top-level nodes with children are not matched themselves; only their direct children are
        /// compared. Leaf top-level nodes also match when the url name contains their text.
        /// Example: url BiaoShu\投标保证金.pdf gives 投标保证金, which matches a node whose Name is
        /// BiaoShu\投标保证金.pdf.
        /// </summary>
        public void SetSelectNode(TreeView tbTree, string url)
        {
            // An empty url gives an empty tag, and IndexOf("") returns 0, so the first node with a
            // non-empty Name is then selected.
            string tag = Path.GetFileNameWithoutExtension(url);
            foreach (TreeNode node in tbTree.Nodes)
            {

                if (node.Nodes.Count > 0)
                {
                    foreach (TreeNode childNode in node.Nodes)
                    {
                        string childTag = Path.GetFileNameWithoutExtension(childNode.Name);
                        // Nodes with an empty Name, such as group nodes and items without a pdf
                        // attribute, never match.
                        if (!string.IsNullOrEmpty(childTag) && (childTag.IndexOf(tag) >= 0 || tag.IndexOf(childTag) >= 0))
                        {
                            tbTree.SelectedNode = childNode;
                            return;
                        }
                    }
                }
                else
                {
                    string nodeTag = Path.GetFileNameWithoutExtension(node.Name);
                    string nodeText = node.Text;
                    if (!string.IsNullOrEmpty(nodeTag) && (nodeTag.IndexOf(tag) >= 0 || tag.IndexOf(nodeTag) >= 0 || tag.IndexOf(nodeText) >= 0))
                    {
                        tbTree.SelectedNode = node;
                        return;
                    }
                }

            }
        }
        #endregion

        #region 投标项目总结记录列表
        public string GetTBProjectSummaryJson()
        {
            // Serialises each ITEM of the recent-projects file into one JSON array; returns ""
            // when the file is missing or holds no ITEM elements, not [].
            var xmlPath = FileBLL.GetTBProjectSummaryXmlPath();
            if (!File.Exists(xmlPath)) return "";
            XmlDataDocument xmlDoc = new XmlDataDocument();
            xmlDoc.Load(xmlPath);
            XmlNode root = xmlDoc.DocumentElement;

            string json = "";

            var nodes = root.SelectNodes("ITEM");
            if (nodes != null && nodes.Count > 0)
            {
                var jsonList = new List<string>();
                foreach (XmlNode node in nodes)
                {
                    // Json.NET gives {"ITEM":{"@ProjectName":"A"}}; the wrapper and its closing
                    // brace are cut off and the @ attribute prefix removed, so <ITEM
                    // ProjectName="A"/> becomes {"ProjectName":"A"}. Output of 10 characters or
                    // fewer is kept unchanged.
                    string subJson = JsonConvert.SerializeXmlNode(node);
                    if (subJson.Length > 10)
                    {
                        subJson = subJson.Replace("{\"ITEM\":", "");
                        subJson = subJson.Substring(0, subJson.Length - 1);
                        subJson = subJson.Replace("\"@", "\"");
                    }

                    jsonList.Add(subJson);
                }
                json = "[" + string.Join(",", jsonList.ToArray()) + "]";
            }

            return json;
        }


        /// <summary>
        /// Removes the recent-project entry matching both path and time and saves the file. Returns
        /// true only when an entry was removed; no match, a missing file or any exception yields
        /// false.
        /// </summary>
        public bool DeleteTBProjectSummary(string pathAndTime)
        {
            bool result = false;
            try
            {
                // The argument is path and LastTime joined by a form feed; a string without one
                // makes array[1] throw, which the catch turns into false.
                string[] array = pathAndTime.Split('\f');
                string projectPath = array[0];
                string createTime = array[1];

                var xmlPath = FileBLL.GetTBProjectSummaryXmlPath();
                XmlDataDocument xmlDoc = new XmlDataDocument();
                xmlDoc.Load(xmlPath);
                XmlNode root = xmlDoc.DocumentElement;
                // Tries the path as given, then with backslashes doubled, because
                // AddTBProjectSummary stores paths doubled (C:\a is stored as C:\\a). LastTime
                // must equal the stored text exactly.
                XmlNode node = root.SelectSingleNode("ITEM[@ProjectPath=\"" + projectPath + "\" and @LastTime='" + createTime + "']");
                if (node==null)
                {
                    node = root.SelectSingleNode("ITEM[@ProjectPath=\"" + projectPath.Replace("\\", "\\\\") + "\" and @LastTime='" + createTime + "']");
                }
                if (node != null)
                {
                    root.RemoveChild(node);
                    xmlDoc.Save(xmlPath);
                    return true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }


        /// <summary>
        /// Prepends a new ITEM so the list reads newest first, creating the file through FileBLL
        /// when missing. Existing entries for the same path are not checked, so adding a project
        /// twice leaves two entries.
        /// </summary>
        public bool AddTBProjectSummary(ProjectModel model)
        {
            bool result = false;
            try
            {
                var xmlPath = FileBLL.GetTBProjectSummaryXmlPath();
                if (!File.Exists(xmlPath))
                {
                    FileBLL.AddTBProjectSummaryXmlPath();
                }
                XmlDataDocument xmlDoc = new XmlDataDocument();
                xmlDoc.Load(xmlPath);
                XmlNode root = xmlDoc.DocumentElement;

                XmlElement summaryNode = xmlDoc.CreateElement("ITEM");
                summaryNode.SetAttribute("ProjectName", model.ProjectName);
                // Backslashes are doubled on storage; the delete and update lookups try this
                // doubled form as their fallback.
                summaryNode.SetAttribute("ProjectPath", model.ProjectPath.Replace("\\", "\\\\"));
                // This text layout is what DeleteTBProjectSummary must later receive back as the
                // time part.
                summaryNode.SetAttribute("LastTime", DateTime.Now.ToString("yyyy年MM月dd日HH:mm:ss"));
                xmlDoc.DocumentElement.PrependChild(summaryNode);
                xmlDoc.Save(xmlPath);
                result = true;
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Refreshes LastTime on the first ITEM whose path matches, raw or doubled, without moving
        /// it to the top. Returns false when nothing matches or on any error, a missing file
        /// included.
        /// </summary>
        public bool UpdateTBProjectSummary(ProjectModel model)
        {
            bool result = false;
            try
            {
                var xmlPath = FileBLL.GetTBProjectSummaryXmlPath();
                XmlDataDocument xmlDoc = new XmlDataDocument();
                xmlDoc.Load(xmlPath);
                XmlNode root = xmlDoc.DocumentElement;

                string projectPath = model.ProjectPath;

                XmlNode node = root.SelectSingleNode("ITEM[@ProjectPath=\"" + projectPath + "\"]");

                if (node == null)
                {
                    node = root.SelectSingleNode("ITEM[@ProjectPath=\"" + projectPath.Replace("\\", "\\\\") + "\"]");
                }
                if (node != null)
                {
                    XmlElement summaryNode = (XmlElement)node;
                    summaryNode.SetAttribute("LastTime", DateTime.Now.ToString("yyyy年MM月dd日HH:mm:ss"));
                    xmlDoc.Save(xmlPath);
                    result = true;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
        #endregion


        #region 诚信库相关
        /// <summary>
        /// 校验加密锁单位信息是否正确
        /// </summary>
        /// <returns></returns>
        public bool VaildateCertUnit(CommonBLL.KeyType keyType, string zbFileType, out string m_qyServiceXML)
        {
            // Fetches the unit XML for the key and file type and returns it through the out
            // parameter for GetCertUnitValues. Text without '<' is treated as an error reply and
            // returns false without parsing; XML whose root has no children also returns false.
            // Malformed text that does contain '<' makes LoadXml throw to the caller.
            m_qyServiceXML = QyService.GetQyXML(keyType, zbFileType);
            if (!m_qyServiceXML.Contains("<")) return false;

            XmlDataDocument xmlDoc = new XmlDataDocument();
            xmlDoc.LoadXml(m_qyServiceXML);
            XmlNode root = xmlDoc.DocumentElement;
            if (root == null || root.ChildNodes.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills one value per requested name, in the same order, so names and oldValues must be
        /// parallel and oldValues at least as long. Table names give JSON rows built from the unit
        /// XML and merged with the table's previous JSON; scalar names come from the USB key or
        /// from the first NewDataSet/QYInfoList element. Lead and joint-member variants of a name
        /// share a case, so they all read the same XML and key.
        /// </summary>
        public string[] GetCertUnitValues(string[] names, string m_qyServiceXML,
            string[] oldValues, CommonBLL.KeyType keyType, long handle)
        {

            XmlDataDocument xmlDoc = new XmlDataDocument();
            xmlDoc.LoadXml(m_qyServiceXML);
            XmlNode root = xmlDoc.DocumentElement;

            string json = "";
            // Each slot stays null until a case assigns it; a scalar case whose XML element is
            // missing leaves it null, while unknown names get "".
            string[] values = new string[names.Length];

            // Address, legal representative, bank, account and unit guid are read from this node,
            // so requesting any of them needs QYInfoList to exist.
            XmlNode qyNode = root.SelectSingleNode("NewDataSet/QYInfoList");
            for (int i = 0; i < names.Length; i++)
            {
                // oldVal is the table's JSON as last saved, used to restore selections and typed
                // fields.
                string oldVal = oldValues[i];
                switch (names[i])
                {
                    case "投标人基本情况表":
                    case "联合体投标人基本情况表":
                    case "联合体投标人基本情况表2":
                    case "联合体投标人基本情况表3":
                    case "联合体投标人基本情况表4":
                    case "联合体投标人基本情况表5":
                        json = GetJSON(root, "NewDataSet", "QYInfoList", oldVal);
                        values[i] = json;
                        break;
                    case "资质等级表":
                    case "联合体资质等级表":
                    case "联合体资质等级表2":
                    case "联合体资质等级表3":
                    case "联合体资质等级表4":
                    case "联合体资质等级表5":
                        // Qualification rows are matched to old selections by ZiZhiCode in
                        // GetIsSelect; the other tables match by RowGuid.
                        json = GetJSON(root, "NewDataSet", "QyZiZhiList", oldVal);
                        values[i] = json;
                        break;
                    case "业绩资料表":
                    case "联合体业绩资料表":
                    case "联合体业绩资料表2":
                    case "联合体业绩资料表3":
                    case "联合体业绩资料表4":
                    case "联合体业绩资料表5":
                        json = GetJSON(root, "NewDataSet", "QyYejiList", oldVal);
                        values[i] = json;
                        break;
                    case "获奖情况表":
                    case "联合体获奖情况表":
                    case "联合体获奖情况表2":
                    case "联合体获奖情况表3":
                    case "联合体获奖情况表4":
                    case "联合体获奖情况表5":
                        json = GetJSON(root, "NewDataSet", "QyHuoJiangList", oldVal);
                        values[i] = json;
                        break;
                    case "近年完成的类似项目情况表":
                    case "联合体近年完成的类似项目情况表":
                    case "联合体近年完成的类似项目情况表2":
                    case "联合体近年完成的类似项目情况表3":
                    case "联合体近年完成的类似项目情况表4":
                    case "联合体近年完成的类似项目情况表5":
                    case "正在设计和新承接的项目情况表":
                    case "联合体正在设计和新承接的项目情况表":
                    case "联合体正在设计和新承接的项目情况表2":
                    case "联合体正在设计和新承接的项目情况表3":
                    case "联合体正在设计和新承接的项目情况表4":
                    case "联合体正在设计和新承接的项目情况表5":
                        // Completed and ongoing project tables both draw on QyYejiList, so they
                        // offer the same candidate rows; only the selections saved in each table's
                        // old JSON differ.
                        json = GetJSON(root, "NewDataSet", "QyYejiList", oldVal);
                        values[i] = json;
                        break;
                    case "监理人员表":
                    case "联合体监理人员表":
                    case "联合体监理人员表2":
                    case "联合体监理人员表3":
                    case "联合体监理人员表4":
                    case "联合体监理人员表5":
                        // Personnel tables use GetJianliJSON, which reads KCListInfo and keeps the
                        // order the user chose.
                        json = GetJianliJSON(root, "NewDataSet", oldVal);
                        values[i] = json;
                        break;
                    case "投标人名称":
                    case "联合体投标人名称":
                    case "联合体投标人名称2":
                    case "联合体投标人名称3":
                    case "联合体投标人名称4":
                    case "联合体投标人名称5":
                        // Name, operator number and credit code come from the key (handle or
                        // keyType), not from the service XML.
                        values[i] = UsbKeyBLL.GetCertUnitName(keyType, handle);
                        break;
                    case "加密锁锁号":
                    case "联合体加密锁锁号":
                    case "联合体加密锁锁号2":
                    case "联合体加密锁锁号3":
                    case "联合体加密锁锁号4":
                    case "联合体加密锁锁号5":
                        values[i] = UsbKeyBLL.GetSelCertOperNo(keyType);
                        break;
                    case "投标人统一社会信用代码":
                    case "联合体投标人统一社会信用代码":
                    case "联合体投标人统一社会信用代码2":
                    case "联合体投标人统一社会信用代码3":
                    case "联合体投标人统一社会信用代码4":
                    case "联合体投标人统一社会信用代码5":
                        values[i] = UsbKeyBLL.GetUscc(handle);
                        break;
                    case "投标人地址":
                    case "联合体投标人地址":
                    case "联合体投标人地址2":
                    case "联合体投标人地址3":
                    case "联合体投标人地址4":
                    case "联合体投标人地址5":
                        // Scalar fields from QYInfoList copy the element's InnerText unchanged.
                        if (qyNode.SelectSingleNode("Address") != null) values[i] = qyNode.SelectSingleNode("Address").InnerText;
                        break;
                    case "法定代表人姓名":
                    case "联合体法定代表人姓名":
                    case "联合体法定代表人姓名2":
                    case "联合体法定代表人姓名3":
                    case "联合体法定代表人姓名4":
                    case "联合体法定代表人姓名5":
                        if (qyNode.SelectSingleNode("FaRen") != null) values[i] = qyNode.SelectSingleNode("FaRen").InnerText;
                        break;
                    case "开户银行":
                    case "联合体开户银行":
                    case "联合体开户银行2":
                    case "联合体开户银行3":
                    case "联合体开户银行4":
                    case "联合体开户银行5":
                        if (qyNode.SelectSingleNode("BaoZhengJinBank") != null) values[i] = qyNode.SelectSingleNode("BaoZhengJinBank").InnerText;
                        break;
                    case "银行账号":
                    case "联合体银行账号":
                    case "联合体银行账号2":
                    case "联合体银行账号3":
                    case "联合体银行账号4":
                    case "联合体银行账号5":
                        if (qyNode.SelectSingleNode("BaoZhengJinCount") != null) values[i] = qyNode.SelectSingleNode("BaoZhengJinCount").InnerText;
                        break;
                    case "投标人Guid":
                    case "联合体投标人Guid":
                    case "联合体投标人Guid2":
                    case "联合体投标人Guid3":
                    case "联合体投标人Guid4":
                    case "联合体投标人Guid5":
                        if (qyNode.SelectSingleNode("DanWeiGuid") != null) values[i] = qyNode.SelectSingleNode("DanWeiGuid").InnerText;
                        break;
                    default:
                        values[i] = "";
                        break;
                }

            }
            return values;
        }

        /// <summary>
        /// Builds the personnel table JSON from each KCListInfo element. Rows previously selected,
        /// matched by RowGuid against oldValueJson, keep the fields the user typed and their
        /// selIndex; they are emitted first, ordered by selIndex, followed by unselected rows in
        /// XML order. Certificates and positions under each person carry their own isSelect.
        /// </summary>
        private string GetJianliJSON(XmlNode root, string xpath, string oldValueJson)
        {
            int oldJsonItemSelectedCount = 0;
            XmlNodeList oldJsonItemList = null;
            // An empty string or [] means no previous selection, so every row comes out unselected
            // with blank user fields.
            if (oldValueJson != "" && oldValueJson != "[]")
            {
                // Wrapping the array as {"root":{"TotalRows":[...]}} makes Json.NET emit one
                // TotalRows element per array item, which XPath can then walk.
                string oldJson = "{\"root\":{\"TotalRows\":" + oldValueJson + "}}";
                XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(oldJson);
                XmlNode oldJsonRoot = xmldoc.DocumentElement;
                oldJsonItemList = oldJsonRoot.SelectNodes("TotalRows");
                // Counts the previously selected rows; this count sizes the ordered slots below.
                foreach (XmlNode oldNode in oldJsonItemList)
                {
                    // isSelect is compared as the string "true"; Json.NET writes a JSON true as
                    // that element text.
                    string isSelect = GetSingleNodeText(oldNode, "isSelect");
                    if (isSelect == "true")
                    {
                        oldJsonItemSelectedCount++;
                    }
                }
            }

            string json = "";
            var jsonList = new List<string>();
            // One slot per previously selected row, initialised to "" to mark it empty. Selected
            // rows are placed by selIndex: old selections B with selIndex 0 and A with 1 give
            // slots [B, A].
            var jsonZongjianList = new List<string>(oldJsonItemSelectedCount);
            for (int i = 0; i < oldJsonItemSelectedCount; i++)
            {
                jsonZongjianList.Add("");
            }
            // New elements are created in the service document only so they can be serialised;
            // they are never attached to it.
            XmlDocument doc = root.OwnerDocument;
            string[] itemNameAry = new string[] { "KCListInfo" };
            foreach (var itemName in itemNameAry)
            {
                // Person elements come from xpath/KCListInfo, i.e. NewDataSet/KCListInfo for
                // GetCertUnitValues.
                var itemNodeList = root.SelectNodes(xpath + "/" + itemName);
                if (itemNodeList != null && itemNodeList.Count > 0)
                {
                    foreach (XmlNode node in itemNodeList)
                    {
                        // Fresh lists per person, so one person's old values never carry over to
                        // the next.
                        var oldJsonType = new List<string>();
                        var oldJsonValue = new List<string>();
                        // Returns whether the matching old row was selected, fills the parallel
                        // type/value lists with its typed fields, and hands back the old row for
                        // the chief and certificate checks.
                        bool isSel = GetIsSelect(itemName, node, oldJsonItemList, ref oldJsonType, ref oldJsonValue, out XmlNode oldJsonNode);
                        int orderIndex = 0;
                        string remark = "";
                        string v_ZJGangwei = "";
                        string v_PrjRenzhi = "";
                        string v_ZhengshuLevel = "";
                        string v_Xueli = "";
                        string v_GzYear = "";
                        string v_ShejiGzYear = "";
                        string v_BiyeYear = "";
                        string v_BiyeSchool = "";
                        string v_Time1 = "";
                        string v_Prj1 = "";
                        string v_Zhiwu1 = "";
                        string v_Fbr1 = "";
                        string v_Time2 = "";
                        string v_Prj2 = "";
                        string v_Zhiwu2 = "";
                        string v_Fbr2 = "";
                        string v_Time3 = "";
                        string v_Prj3 = "";
                        string v_Zhiwu3 = "";
                        string v_Fbr3 = "";
                        string v_Time4 = "";
                        string v_Prj4 = "";
                        string v_Zhiwu4 = "";
                        string v_Fbr4 = "";
                        string v_Time5 = "";
                        string v_Prj5 = "";
                        string v_Zhiwu5 = "";
                        string v_Fbr5 = "";
                        string v_Time6 = "";
                        string v_Prj6 = "";
                        string v_Zhiwu6 = "";
                        string v_Fbr6 = "";
                        string v_Time7 = "";
                        string v_Prj7 = "";
                        string v_Zhiwu7 = "";
                        string v_Fbr7 = "";
                        string v_ZhiYeZhengName = "";
                        string v_ZhiYeZhengNo = "";
                        // Typed fields survive only for rows that stay selected; an unselected row
                        // starts blank even when the old JSON had values for it.
                        if (isSel)
                        {
                            remark = GetJsonValueByType("remark", oldJsonType, oldJsonValue);

                            v_ZJGangwei = GetJsonValueByType("ZJGangwei", oldJsonType, oldJsonValue);
                            v_PrjRenzhi = GetJsonValueByType("PrjRenzhi", oldJsonType, oldJsonValue);
                            v_ZhengshuLevel = GetJsonValueByType("ZhengshuLevel", oldJsonType, oldJsonValue);
                            v_Xueli = GetJsonValueByType("Xueli", oldJsonType, oldJsonValue);
                            v_GzYear = GetJsonValueByType("GzYear", oldJsonType, oldJsonValue);
                            v_ShejiGzYear = GetJsonValueByType("ShejiGzYear", oldJsonType, oldJsonValue);
                            v_BiyeYear = GetJsonValueByType("BiyeYear", oldJsonType, oldJsonValue);
                            v_BiyeSchool = GetJsonValueByType("BiyeSchool", oldJsonType, oldJsonValue);
                            v_Time1 = GetJsonValueByType("Time1", oldJsonType, oldJsonValue);
                            v_Prj1 = GetJsonValueByType("Prj1", oldJsonType, oldJsonValue);
                            v_Zhiwu1 = GetJsonValueByType("Zhiwu1", oldJsonType, oldJsonValue);
                            v_Fbr1 = GetJsonValueByType("Fbr1", oldJsonType, oldJsonValue);
                            v_Time2 = GetJsonValueByType("Time2", oldJsonType, oldJsonValue);
                            v_Prj2 = GetJsonValueByType("Prj2", oldJsonType, oldJsonValue);
                            v_Zhiwu2 = GetJsonValueByType("Zhiwu2", oldJsonType, oldJsonValue);
                            v_Fbr2 = GetJsonValueByType("Fbr2", oldJsonType, oldJsonValue);
                            v_Time3 = GetJsonValueByType("Time3", oldJsonType, oldJsonValue);
                            v_Prj3 = GetJsonValueByType("Prj3", oldJsonType, oldJsonValue);
                            v_Zhiwu3 = GetJsonValueByType("Zhiwu3", oldJsonType, oldJsonValue);
                            v_Fbr3 = GetJsonValueByType("Fbr3", oldJsonType, oldJsonValue);
                            v_Time4 = GetJsonValueByType("Time4", oldJsonType, oldJsonValue);
                            v_Prj4 = GetJsonValueByType("Prj4", oldJsonType, oldJsonValue);
                            v_Zhiwu4 = GetJsonValueByType("Zhiwu4", oldJsonType, oldJsonValue);
                            v_Fbr4 = GetJsonValueByType("Fbr4", oldJsonType, oldJsonValue);
                            v_Time5 = GetJsonValueByType("Time5", oldJsonType, oldJsonValue);
                            v_Prj5 = GetJsonValueByType("Prj5", oldJsonType, oldJsonValue);
                            v_Zhiwu5 = GetJsonValueByType("Zhiwu5", oldJsonType, oldJsonValue);
                            v_Fbr5 = GetJsonValueByType("Fbr5", oldJsonType, oldJsonValue);
                            v_Time6 = GetJsonValueByType("Time6", oldJsonType, oldJsonValue);
                            v_Prj6 = GetJsonValueByType("Prj6", oldJsonType, oldJsonValue);
                            v_Zhiwu6 = GetJsonValueByType("Zhiwu6", oldJsonType, oldJsonValue);
                            v_Fbr6 = GetJsonValueByType("Fbr6", oldJsonType, oldJsonValue);
                            v_Time7 = GetJsonValueByType("Time7", oldJsonType, oldJsonValue);
                            v_Prj7 = GetJsonValueByType("Prj7", oldJsonType, oldJsonValue);
                            v_Zhiwu7 = GetJsonValueByType("Zhiwu7", oldJsonType, oldJsonValue);
                            v_Fbr7 = GetJsonValueByType("Fbr7", oldJsonType, oldJsonValue);
                            v_ZhiYeZhengName = GetJsonValueByType("ZhiYeZhengName", oldJsonType, oldJsonValue);
                            v_ZhiYeZhengNo = GetJsonValueByType("ZhiYeZhengNo", oldJsonType, oldJsonValue);
                            var selIndex = GetJsonValueByType("selIndex", oldJsonType, oldJsonValue);
                            if (!string.IsNullOrEmpty(selIndex))
                            {
                                // selIndex from the old row chooses the slot; missing or empty
                                // leaves 0, and non-numeric text makes Convert.ToInt32 throw.
                                orderIndex = Convert.ToInt32(selIndex);
                            }
                        }


                        // Flags are written as the strings "true" or "", and all readers compare
                        // against "true".
                        var isSelText = isSel ? "true" : "";
                        var isZongJianText = GetIsZongjian(node, oldJsonNode) ? "true" : "";
                        // Viewer link for the person's KCSJAttach attachments, built by
                        // getNodeLink.
                        var fileLink = getNodeLink(node, "KCSJAttach", new string[] { "D101", "D102", "D103", "D104", "D105", "D107", "D108", "D120", "D121", "D804", "D805", "D806", "D802", "D999", "D807" });

                        // Attachment elements are copied under the new row after the scalar
                        // fields.
                        XmlNodeList zmZizhiNodes = node.SelectNodes("KCSJAttach" );
                        XmlElement newNode = doc.CreateElement("", itemName, "");
                        var nodeNew = doc.CreateElement("", "isSelect", "");
                        nodeNew.InnerText = isSelText;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "isZongjian", "");
                        nodeNew.InnerText = isZongJianText;
                        newNode.AppendChild(nodeNew);

                        nodeNew = doc.CreateElement("", "ZJName", "");
                        nodeNew.InnerText = GetSingleNodeText(node, "ZJName");
                        newNode.AppendChild(nodeNew); 
                        nodeNew = doc.CreateElement("", "Age", "");
                        // Age comes from Birthday through GetAge, and ZhiCheng is turned from a
                        // code into a title by GetZhicheng.
                        nodeNew.InnerText = GetAge(GetSingleNodeText(node, "Birthday"));
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "ZJSex", "");
                        nodeNew.InnerText = GetSingleNodeText(node, "ZJSex");
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "ZhiCheng", "");
                        nodeNew.InnerText = GetZhicheng(GetSingleNodeText(node, "ZhiCheng"));
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "StudyZy", "");
                        nodeNew.InnerText = GetSingleNodeText(node, "StudyZy");
                        newNode.AppendChild(nodeNew); 
                        nodeNew = doc.CreateElement("", "RowGuid", "");
                        nodeNew.InnerText = GetSingleNodeText(node, "RowGuid");
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "isHide", "");
                        nodeNew.InnerText = "";
                        newNode.AppendChild(nodeNew);
                        // sortNum and isHide are the same fixed placeholders in every row.
                        nodeNew = doc.CreateElement("", "sortNum", "");
                        nodeNew.InnerText = "0";
                        newNode.AppendChild(nodeNew);
                        // Stored so the next merge can restore this row's position.
                        nodeNew = doc.CreateElement("", "selIndex", "");
                        nodeNew.InnerText = orderIndex.ToString();
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "ZJGangwei", "");
                        nodeNew.InnerText = v_ZJGangwei;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "PrjRenzhi", "");
                        nodeNew.InnerText = v_PrjRenzhi;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "ZhengshuLevel", "");
                        nodeNew.InnerText = v_ZhengshuLevel;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Xueli", "");
                        nodeNew.InnerText = v_Xueli;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "GzYear", "");
                        nodeNew.InnerText = v_GzYear;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "ShejiGzYear", "");
                        nodeNew.InnerText = v_ShejiGzYear;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "BiyeYear", "");
                        nodeNew.InnerText = v_BiyeYear;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "BiyeSchool", "");
                        nodeNew.InnerText = v_BiyeSchool;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Time1", "");
                        nodeNew.InnerText = v_Time1;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Prj1", "");
                        nodeNew.InnerText = v_Prj1;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Zhiwu1", "");
                        nodeNew.InnerText = v_Zhiwu1;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Fbr1", "");
                        nodeNew.InnerText = v_Fbr1;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Time2", "");
                        nodeNew.InnerText = v_Time2;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Prj2", "");
                        nodeNew.InnerText = v_Prj2;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Zhiwu2", "");
                        nodeNew.InnerText = v_Zhiwu2;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Fbr2", "");
                        nodeNew.InnerText = v_Fbr2;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Time3", "");
                        nodeNew.InnerText = v_Time3;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Prj3", "");
                        nodeNew.InnerText = v_Prj3;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Zhiwu3", "");
                        nodeNew.InnerText = v_Zhiwu3;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Fbr3", "");
                        nodeNew.InnerText = v_Fbr3;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Time4", "");
                        nodeNew.InnerText = v_Time4;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Prj4", "");
                        nodeNew.InnerText = v_Prj4;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Zhiwu4", "");
                        nodeNew.InnerText = v_Zhiwu4;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Fbr4", "");
                        nodeNew.InnerText = v_Fbr4;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Time5", "");
                        nodeNew.InnerText = v_Time5;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Prj5", "");
                        nodeNew.InnerText = v_Prj5;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Zhiwu5", "");
                        nodeNew.InnerText = v_Zhiwu5;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Fbr5", "");
                        nodeNew.InnerText = v_Fbr5;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Time6", "");
                        nodeNew.InnerText = v_Time6;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Prj6", "");
                        nodeNew.InnerText = v_Prj6;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Zhiwu6", "");
                        nodeNew.InnerText = v_Zhiwu6;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Fbr6", "");
                        nodeNew.InnerText = v_Fbr6;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Time7", "");
                        nodeNew.InnerText = v_Time7;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Prj7", "");
                        nodeNew.InnerText = v_Prj7;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Zhiwu7", "");
                        nodeNew.InnerText = v_Zhiwu7;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "Fbr7", "");
                        nodeNew.InnerText = v_Fbr7;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "ZhiYeZhengName", "");
                        nodeNew.InnerText = v_ZhiYeZhengName;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "ZhiYeZhengNo", "");
                        nodeNew.InnerText = v_ZhiYeZhengNo;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "remark", "");
                        nodeNew.InnerText = remark;
                        newNode.AppendChild(nodeNew);
                        nodeNew = doc.CreateElement("", "hyperlink", "");
                        nodeNew.InnerText = fileLink;
                        newNode.AppendChild(nodeNew);

                        if (zmZizhiNodes != null && zmZizhiNodes.Count > 0)
                        {
                            foreach (XmlNode zmZizhiNode in zmZizhiNodes)
                            {
                                // Each attachment is copied field by field; only these seven
                                // children are kept.
                                nodeNew = doc.CreateElement("", "KCSJAttach", "");
                                var zmNodeNew = doc.CreateElement("", "Row_ID", "");
                                zmNodeNew.InnerText = GetSingleNodeText(zmZizhiNode, "Row_ID");
                                nodeNew.AppendChild(zmNodeNew);
                                zmNodeNew = doc.CreateElement("", "JSGC_FileType", "");
                                zmNodeNew.InnerText = GetSingleNodeText(zmZizhiNode, "JSGC_FileType");
                                nodeNew.AppendChild(zmNodeNew);
                                zmNodeNew = doc.CreateElement("", "FileGuid", "");
                                zmNodeNew.InnerText = GetSingleNodeText(zmZizhiNode, "FileGuid");
                                nodeNew.AppendChild(zmNodeNew);
                                zmNodeNew = doc.CreateElement("", "FileName", "");
                                zmNodeNew.InnerText = GetSingleNodeText(zmZizhiNode, "FileName");
                                nodeNew.AppendChild(zmNodeNew);
                                zmNodeNew = doc.CreateElement("", "OutGuid", "");
                                zmNodeNew.InnerText = GetSingleNodeText(zmZizhiNode, "OutGuid");
                                nodeNew.AppendChild(zmNodeNew);
                                zmNodeNew = doc.CreateElement("", "OperateDate", "");
                                zmNodeNew.InnerText = GetSingleNodeText(zmZizhiNode, "OperateDate");
                                nodeNew.AppendChild(zmNodeNew);
                                zmNodeNew = doc.CreateElement("", "URL", "");
                                zmNodeNew.InnerText = GetSingleNodeText(zmZizhiNode, "URL");
                                nodeNew.AppendChild(zmNodeNew);

                                newNode.AppendChild(nodeNew);
                            }
                        }

                        // Professional certificates (ZJZhiYeInFo) and position certificates
                        // (ZJGWInFoList) are copied with their own isSelect, restored from the old
                        // row by ZhengNO and FaZhengDate.
                        string[] itemNameAry2 = new string[] { "ZJZhiYeInFo", "ZJGWInFoList" };
                        foreach (var itemName2 in itemNameAry2)
                        {
                            var itemNodeList2 = node.SelectNodes(itemName2);
                            if (itemNodeList2 != null && itemNodeList2.Count > 0)
                            {
                                foreach (XmlNode node2 in itemNodeList2)
                                {
                                    var isSelText2 = GetIsZhengshuSelect(itemName2, node2, oldJsonNode) ? "true" : "";

                                    nodeNew = doc.CreateElement("", itemName2, "");
                                    var nodeNew2 = doc.CreateElement("", "isSelect", "");
                                    nodeNew2.InnerText = isSelText2;
                                    nodeNew.AppendChild(nodeNew2);
                                    nodeNew2 = doc.CreateElement("", "ZhengNO", "");
                                    nodeNew2.InnerText = GetSingleNodeText(node2, "ZhengNO");
                                    nodeNew.AppendChild(nodeNew2);
                                    nodeNew2 = doc.CreateElement("", "ShowZy", "");
                                    nodeNew2.InnerText = GetSingleNodeText(node2, "ShowZy");
                                    nodeNew.AppendChild(nodeNew2);
                                    nodeNew2 = doc.CreateElement("", "FaZhengOrg", "");
                                    nodeNew2.InnerText = GetSingleNodeText(node2, "FaZhengOrg");
                                    nodeNew.AppendChild(nodeNew2);
                                    nodeNew2 = doc.CreateElement("", "FaZhengDate", "");
                                    nodeNew2.InnerText = GetSingleNodeText(node2, "FaZhengDate");
                                    nodeNew.AppendChild(nodeNew2);
                                    nodeNew2 = doc.CreateElement("", "YouXiaoDate", "");
                                    nodeNew2.InnerText = GetSingleNodeText(node2, "YouXiaoDate");
                                    nodeNew.AppendChild(nodeNew2);
                                    newNode.AppendChild(nodeNew);
                                }
                            }
                        }



                        // Json.NET wraps the element as {"KCListInfo":{...}}; repeated children
                        // such as several KCSJAttach become a JSON array, a single one a plain
                        // object. The wrapper and final brace are removed, and only output longer
                        // than the name plus 6 characters is used.
                        var newNodeJson = Newtonsoft.Json.JsonConvert.SerializeXmlNode(newNode);
                        if (newNodeJson.Length > itemName.Length + 6)
                        {
                            newNodeJson = newNodeJson.Replace("{\"" + itemName + "\":", "");
                            newNodeJson = newNodeJson.Substring(0, newNodeJson.Length - 1);
                            //当前项被选中
                            //重新排序
                            if (isSel)
                            {
                                // A selected row goes into its selIndex slot; if that slot is
                                // already taken it goes into the first empty slot instead.
                                if (orderIndex < jsonZongjianList.Count)
                                {
                                    if (jsonZongjianList[orderIndex] == "")
                                    {
                                        jsonZongjianList[orderIndex] = newNodeJson;
                                    }
                                    else
                                    {
                                        for (int i = 0; i < jsonZongjianList.Count; i++)
                                        {
                                            if (jsonZongjianList[i] == "")
                                            {
                                                jsonZongjianList[i] = newNodeJson;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //直接追加
                                jsonList.Add(newNodeJson);
                            }

                        }
                    }
                }
            }
            // Filled slots come first, empty ones skipped, then the unselected rows; with no
            // KCListInfo rows the result is [].
            var jsonSel = new List<string>();

            foreach (var z in jsonZongjianList)
            {
                if (z != "")
                {
                    jsonSel.Add(z);
                }
            }
            jsonSel.AddRange(jsonList);
            json = "[" + string.Join(",", jsonSel.ToArray()) + "]";
            return json;
        }

        /// <summary>
        /// True only when an old row exists, has the same RowGuid and its isZongjian is "true";
        /// this marks the chief person used by getTBNetFileInfoElement.
        /// </summary>
        private bool GetIsZongjian(XmlNode node, XmlNode oldJsonNode)
        {
            if (oldJsonNode == null) return false;
            bool v_isSel = false;
            if (GetSingleNodeText(node, "RowGuid") == GetSingleNodeText(oldJsonNode, "RowGuid"))
            {
                string isSelect = GetSingleNodeText(oldJsonNode, "isZongjian");
                v_isSel = isSelect == "true" ? true : false;
            }
            return v_isSel;
        }

        /// <summary>
        /// 将诚信库传回来的数据构建成成Web需要的Json字符串
        /// </summary>
        /// <param name="root"></param>
        /// <param name="xpath"></param>
        /// <param name="itemName"></param>
        /// <param name="oldValueJson"></param>
        /// <returns></returns>
        private string GetJSON(XmlNode root, string xpath, string itemName, string oldValueJson)
        {
            // For each element named itemName under xpath, serialises it, reopens the JSON object
            // and appends the client fields: isSelect, isHide, remark, viewer links and, for
            // project and qualification rows, the typed fields kept from the old selection.
            // Returns "" when no such elements exist.
            XmlNodeList oldValueNodeList = null;
            // Old JSON that fails to parse is ignored, so every row comes out unselected instead
            // of the call failing.
            if (oldValueJson != "" && oldValueJson != "[]")
            {
                try
                {
                    string oldJson = "{\"root\":{\"TotalRows\":" + oldValueJson + "}}";
                    XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(oldJson);
                    XmlNode oldJsonRoot = xmldoc.DocumentElement;
                    oldValueNodeList = oldJsonRoot.SelectNodes("TotalRows");
                }
                catch (Exception)
                {
                }

            }
            string json = "";

            // xpath and itemName together select the rows, e.g. NewDataSet/QyYejiList.
            var itemNodeList = root.SelectNodes(xpath + "/" + itemName);
            if (itemNodeList != null && itemNodeList.Count > 0)
            {
                var jsonList = new List<string>();
                foreach (XmlNode node in itemNodeList)
                {
                    var oldJsonType = new List<string>();
                    var oldJsonValue = new List<string>();
                    bool isSel = GetIsSelect(itemName, node, oldValueNodeList, ref oldJsonType, ref oldJsonValue, out XmlNode oldJsonNode);
                    // Old values are JavaScript-string-encoded because they are concatenated into
                    // JSON by hand below; a remark holding a quote would otherwise break the
                    // array.
                    oldJsonValue = oldJsonValue.ConvertAll(System.Web.HttpUtility.JavaScriptStringEncode);

                    string remark = "";
                    string xiangmuArea = "";  //项目管理部分
                    string fabaorenAddress = "";
                    string fabaorenPhone = "";
                    string hetongPrice = "";
                    string MainWork = "";
                    string XiangmuMiaoshu = "";
                    string sjfwqx = "";
                    string PName1 = "";
                    string ZhengshuNo = "";
                    if (isSel)
                    {
                        remark = GetJsonValueByType("remark", oldJsonType, oldJsonValue);

                        // Only project and qualification rows carry typed fields beyond remark.
                        if (itemName == "QyYejiList")
                        {
                            xiangmuArea = GetJsonValueByType("xiangmuArea", oldJsonType, oldJsonValue);
                            fabaorenAddress = GetJsonValueByType("fabaorenAddress", oldJsonType, oldJsonValue);
                            fabaorenPhone = GetJsonValueByType("fabaorenPhone", oldJsonType, oldJsonValue);
                            hetongPrice = GetJsonValueByType("hetongPrice", oldJsonType, oldJsonValue);
                            MainWork = GetJsonValueByType("MainWork", oldJsonType, oldJsonValue);
                            XiangmuMiaoshu = GetJsonValueByType("XiangmuMiaoshu", oldJsonType, oldJsonValue);
                            sjfwqx = GetJsonValueByType("sjfwqx", oldJsonType, oldJsonValue);
                            PName1 = GetJsonValueByType("PName1", oldJsonType, oldJsonValue);
                        }
                        if (itemName == "QyZiZhiList")
                        {
                            ZhengshuNo = GetJsonValueByType("ZhengshuNo", oldJsonType, oldJsonValue);
                        }
                    }

                    // isSelect for the row is the string "true" or "".
                    var isSelText = isSel ? "true" : "";
                    //除了人员，其他一般有1个附件，就在json中增加
                    string newNodeJson = "";

                    // Serialise and strip: {"QyHuoJiangList":{"A":"1"}} loses the wrapper and its
                    // last two characters, leaving {"A":"1" open so the fields below can be
                    // appended before the closing brace is added back.
                    var newNodeJsonStr = JsonConvert.SerializeXmlNode(node);
                    if (newNodeJsonStr.Length > itemName.Length + 6)
                    {
                        newNodeJsonStr = newNodeJsonStr.Replace("{\"" + itemName + "\":", "");
                        newNodeJsonStr = newNodeJsonStr.Substring(0, newNodeJsonStr.Length - 2);
                    }

                    switch (itemName)
                    {
                        case "QyYejiList":
                            var fileLink = getNodeLink(node, "QyYeJiAttach", new string[] { "C301", "C401", "C501" });
                            // Project rows get selection, remark, a viewer link for QyYeJiAttach
                            // attachments and the eight typed fields restored from the old row.
                            newNodeJson = newNodeJsonStr + ",\"isSelect\":\"" + isSelText + "\",\"isHide\":\"\",\"remark\":\"" + remark + "\",\"hyperlink\":\"" + fileLink + "\",\"xiangmuArea\":\"" + xiangmuArea + "\",\"fabaorenAddress\":\"" + fabaorenAddress + "\",\"fabaorenPhone\":\"" + fabaorenPhone + "\",\"MainWork\":\"" + MainWork + "\",\"hetongPrice\":\"" + hetongPrice + "\",\"XiangmuMiaoshu\":\"" + XiangmuMiaoshu + "\",\"sjfwqx\":\"" + sjfwqx + "\",\"PName1\":\"" + PName1 + "\"}";
                            break;
                        case "QySheBeiInfoList":
                            var zizhiLink2 = getNodeLink(node, "QySheBeiAttach", new string[] { "E799", "E899" });
                            var fphzlhtUrl = getNodeLink(node, "QySheBeiAttach", new string[] { "E899" });
                            var jdggqkUrl = getNodeLink(node, "QySheBeiAttach", new string[] { "E799" });
                            // Equipment rows get three links, each built from QySheBeiAttach
                            // attachments.
                            newNodeJson = newNodeJsonStr + ",\"isSelect\":\"" + isSelText + "\",\"isHide\":\"\",\"remark\":\"" + remark + "\",\"hyperlink\":\"" + zizhiLink2 + "\",\"fphzlhtUrl\":\"" + fphzlhtUrl + "\",\"jdggqkUrl\":\"" + jdggqkUrl + "\"}";
                            break;
                        case "QYInfoList":
                            var unitOrgNumUrl = getNodeLink(node, "QyZuZhiAttach", new string[] { "C020" });
                            var zhizhaoUrl = getNodeLink(node, "QyYinYeAttach", new string[] { "C002" });
                            var qyZizhiUrl = getNodeLink(node, "QyZiZhiAttach", new string[] { "C004" });
                            var kaihuXukezhengUrl = getNodeLink(node, "QyKaiHuAttach", new string[] { "C007" });
                            // Base-information rows are never selectable (isSelect always "") and
                            // get four links from four separate attachment elements.
                            newNodeJson = newNodeJsonStr + ",\"isSelect\":\"\",\"isHide\":\"\",\"remark\":\"" + remark + "\",\"unitOrgNumUrl\":\"" + unitOrgNumUrl + "\",\"zhizhaoUrl\":\"" + zhizhaoUrl + "\",\"qyZizhiUrl\":\"" + qyZizhiUrl + "\",\"kaihuXukezhengUrl\":\"" + kaihuXukezhengUrl + "\"}";
                            break;
                        case "QyHuoJiangList":
                            var jiangpaiUrl = getNodeLink(node, "QyHuoJiangAttach", new string[] { "C702" });

                            newNodeJson = newNodeJsonStr + ",\"isSelect\":\"" + isSelText + "\",\"isHide\":\"\",\"remark\":\"" + remark + "\",\"hyperlink\":\"" + jiangpaiUrl + "\"}";
                            break;
                        case "QyXinYuInfoList":
                            var zizhiLink = getNodeLink(node, "QyXinYuAttach", new string[] { "D799" });

                            newNodeJson = newNodeJsonStr + ",\"isSelect\":\"" + isSelText + "\",\"isHide\":\"\",\"remark\":\"" + remark + "\",\"hyperlink\":\"" + zizhiLink + "\"}";
                            break;
                        case "QyZiZhiList":
                            // Qualification rows get empty zizhiType and zizhiLevel placeholders
                            // and keep the certificate number the user entered.
                            newNodeJson = newNodeJsonStr + ",\"isSelect\":\"" + isSelText + "\",\"zizhiType\":\"\",\"zizhiLevel\":\"\",\"ZhengshuNo\":\"" + ZhengshuNo + "\"}";
                            break;
                        default:
                            // Other item names only have their object closed again.
                            newNodeJson = newNodeJsonStr + "}";
                            break;
                    }

                    jsonList.Add(newNodeJson);
                }

                json = "[" + string.Join(",", jsonList.ToArray()) + "]";
            }

            return json;
        }

        /// <summary>
        /// Finds the old row matching node by a key that depends on the item type: ZiZhiCode for
        /// qualifications, ROWGUID for credit-code items, ZZZSH for electronic qualifications,
        /// RowGuid otherwise. The first match decides; oldJsonNode is set even when that row is
        /// unselected, but the type/value lists are filled only when it is selected. Returns false
        /// when there is no old JSON.
        /// </summary>
        private bool GetIsSelect(string itemName, XmlNode node, XmlNodeList oldValueNodeList, ref List<string> oldJsonType, ref List<string> oldJsonValue, out XmlNode oldJsonNode)
        {
            oldJsonNode = null;
            if (oldValueNodeList == null) return false;
            bool v_isSel = false;
            int index = -1;
            var selNodeKey = "RowGuid";
            if (itemName == "QyZiZhiList") selNodeKey = "ZiZhiCode";
            if (itemName == "UsccItem") selNodeKey = "ROWGUID";
            if (itemName == "dzQyzzItem") selNodeKey = "ZZZSH";
            foreach (XmlNode oldNode in oldValueNodeList)
            {
                index++;
                // GetSingleNodeText returns "" for missing elements, so the key comparison never
                // meets null.
                if (GetSingleNodeText(node, selNodeKey) == GetSingleNodeText(oldNode, selNodeKey))
                {
                    oldJsonNode = oldNode;
                    string isSelect = GetSingleNodeText(oldNode, "isSelect");
                    v_isSel = isSelect == "true" ? true : false;
                    if (v_isSel)
                    {
                        // Types and values are appended in lock-step so GetJsonValueByType can
                        // find a value by the index of its type name; remark comes first for every
                        // item type.
                        oldJsonType.Add("remark");
                        oldJsonValue.Add(GetSingleNodeText(oldNode, "remark"));
                        switch (itemName)
                        {
                            case "QyZiZhiList":
                                oldJsonType.Add("ZhengshuNo");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "ZhengshuNo"));
                                break;
                            case "QyYejiList":
                                oldJsonType.Add("xiangmuArea");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "xiangmuArea"));
                                oldJsonType.Add("fabaorenAddress");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "fabaorenAddress"));
                                oldJsonType.Add("fabaorenPhone");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "fabaorenPhone"));
                                oldJsonType.Add("hetongPrice");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "hetongPrice"));
                                oldJsonType.Add("MainWork");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "MainWork"));
                                oldJsonType.Add("XiangmuMiaoshu");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "XiangmuMiaoshu"));
                                oldJsonType.Add("sjfwqx");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "sjfwqx"));
                                oldJsonType.Add("PName1");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "PName1"));
                                break;
                            // Personnel rows keep eight profile fields, seven work-history groups
                            // of time, project, duty and employer, two practising-certificate
                            // fields and selIndex.
                            case "KCListInfo":
                                oldJsonType.Add("ZJGangwei");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "ZJGangwei"));
                                oldJsonType.Add("PrjRenzhi");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "PrjRenzhi"));
                                oldJsonType.Add("ZhengshuLevel");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "ZhengshuLevel"));
                                oldJsonType.Add("Xueli");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Xueli"));
                                oldJsonType.Add("GzYear");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "GzYear"));
                                oldJsonType.Add("ShejiGzYear");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "ShejiGzYear"));
                                oldJsonType.Add("BiyeYear");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "BiyeYear"));
                                oldJsonType.Add("BiyeSchool");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "BiyeSchool"));
                                oldJsonType.Add("Time1");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Time1"));
                                oldJsonType.Add("Prj1");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Prj1"));
                                oldJsonType.Add("Zhiwu1");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Zhiwu1"));
                                oldJsonType.Add("Fbr1");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Fbr1"));
                                oldJsonType.Add("Time2");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Time2"));
                                oldJsonType.Add("Prj2");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Prj2"));
                                oldJsonType.Add("Zhiwu2");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Zhiwu2"));
                                oldJsonType.Add("Fbr2");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Fbr2"));
                                oldJsonType.Add("Time3");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Time3"));
                                oldJsonType.Add("Prj3");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Prj3"));
                                oldJsonType.Add("Zhiwu3");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Zhiwu3"));
                                oldJsonType.Add("Fbr3");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Fbr3"));
                                oldJsonType.Add("Time4");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Time4"));
                                oldJsonType.Add("Prj4");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Prj4"));
                                oldJsonType.Add("Zhiwu4");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Zhiwu4"));
                                oldJsonType.Add("Fbr4");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Fbr4"));
                                oldJsonType.Add("Time5");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Time5"));
                                oldJsonType.Add("Prj5");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Prj5"));
                                oldJsonType.Add("Zhiwu5");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Zhiwu5"));
                                oldJsonType.Add("Fbr5");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Fbr5"));
                                oldJsonType.Add("Time6");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Time6"));
                                oldJsonType.Add("Prj6");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Prj6"));
                                oldJsonType.Add("Zhiwu6");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Zhiwu6"));
                                oldJsonType.Add("Fbr6");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Fbr6"));
                                oldJsonType.Add("Time7");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Time7"));
                                oldJsonType.Add("Prj7");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Prj7"));
                                oldJsonType.Add("Zhiwu7");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Zhiwu7"));
                                oldJsonType.Add("Fbr7");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "Fbr7"));
                                oldJsonType.Add("ZhiYeZhengName");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "ZhiYeZhengName"));
                                oldJsonType.Add("ZhiYeZhengNo");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "ZhiYeZhengNo"));
                                oldJsonType.Add("selIndex");
                                oldJsonValue.Add(GetSingleNodeText(oldNode, "selIndex"));
                                break;
                        }
                    }
                    // Stops at the first matching row whether or not it was selected.
                    break;
                }
            }
            return v_isSel;
        }

        /// <summary>
        /// Returns the value paired with the first occurrence of type, or "" when the lists are
        /// empty or the type is absent.
        /// </summary>
        private string GetJsonValueByType(string type, List<string> oldJsonType, List<string> oldJsonValue)
        {
            if (oldJsonType == null || oldJsonType.Count == 0 || oldJsonValue == null || oldJsonValue.Count == 0) return "";
            int index = oldJsonType.IndexOf(type);
            if (index < 0) return "";
            return oldJsonValue[index];
        }

        /// <summary>
        /// A certificate counts as selected when the old person row holds one of the same kind with
        /// the same ZhengNO and FaZhengDate whose isSelect is "true"; the first such match decides.
        /// </summary>
        private bool GetIsZhengshuSelect(string zsType, XmlNode zsNode, XmlNode oldJsonNode)
        {
            if (oldJsonNode == null) return false;
            bool v_isSel = false;
            // Only elements of the same kind under the old row are searched.
            XmlNodeList zsNodeList = oldJsonNode.SelectNodes(zsType);
            if (zsNodeList == null) return false;
            foreach (XmlNode oldNode in zsNodeList)
            {
                if (GetSingleNodeText(zsNode, "ZhengNO") == GetSingleNodeText(oldNode, "ZhengNO")
                    && GetSingleNodeText(zsNode, "FaZhengDate") == GetSingleNodeText(oldNode, "FaZhengDate"))
                {
                    string isSelect = GetSingleNodeText(oldNode, "isSelect");
                    v_isSel = isSelect == "true" ? true : false;
                    break;
                }
            }
            return v_isSel;
        }

        /// <summary>
        /// Builds a viewer link from every attachment element named attachName. Row_IDs are grouped
        /// by the first two characters of JSGC_FileType, joined by commas within a group and by
        /// &amp; between groups in first-seen order. Example: (C301, 10), (C302, 11), (D101, 12)
        /// give C3=10,11&amp;D1=12. Returns "" when there are no attachments.
        /// </summary>
        private string getNodeLink(XmlNode node, string attachName, string[] types)
        {
            XmlNodeList zizhiAttachList = node.SelectNodes(attachName);
            if (zizhiAttachList == null || zizhiAttachList.Count == 0) return "";
            var zizhiLink = new List<string>();
            var zizhiLinkType = new List<string>();
            foreach (XmlNode zizhiAttach in zizhiAttachList)
            {
                // Each attachment needs a JSGC_FileType of at least two characters and a Row_ID.
                var fileType = zizhiAttach.SelectSingleNode("JSGC_FileType").InnerText;
                var row_ID = zizhiAttach.SelectSingleNode("Row_ID").InnerText;
                // The group key is the type's two-character prefix, e.g. C301 gives C3.
                var type = fileType.Substring(0, 2);
                if (zizhiLinkType.IndexOf(type) < 0)
                {
                    zizhiLinkType.Add(type);
                    zizhiLink.Add("");
                }
                int typeIndex = zizhiLinkType.IndexOf(type);
                // A new group starts as ""; later ids are separated by commas.
                if (zizhiLink[typeIndex] != "")
                {
                    zizhiLink[typeIndex] += ",";
                }
                zizhiLink[typeIndex] += row_ID;

            }
            var hyperlink = "";
            for (int i = 0; i < zizhiLinkType.Count; i++)
            {
                if (zizhiLink[i] == "") continue;
                if (hyperlink != "")
                {
                    hyperlink += "&";
                }
                hyperlink += zizhiLinkType[i] + "=" + zizhiLink[i];
            }
            // The query is appended to a fixed viewer page address.
            hyperlink = "http://203.0.113.10/ZiLiaoWebService/ShowZiLiao.aspx?" + hyperlink;
            return hyperlink;
        }
        #endregion

        #region 生成投标文件，生成加密的zip文件
        /// <summary>
        /// 生成投标文件，并校验
        /// </summary>
        /// <param name="arrName"></param>
        /// <param name="arrValue"></param>
        /// <returns></returns>
        private bool generateTBXML(ArrayList arrName, ArrayList arrValue, ProjectModel model, long handle,
            string[] jldgFiles, AxPDFReader axPDF)
        {
            // Writes TB.xml, the bid's content manifest: the XiangMuInfo root carries project
            // attributes from the name/value lists, then four sections are appended in a fixed
            // order. Exceptions from the sections, such as a PDF failing validation, reach the
            // caller; false is returned only when an old TB.xml cannot be removed.
            XmlDocument xmlDoc = new XmlDocument();
            //创建类型声明节点  
            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.AppendChild(xmldecl);

            // XiangMuInfo becomes the document element after the declaration.
            XmlElement root = xmlDoc.CreateElement("", "XiangMuInfo", "");
            // Values come from CommonBLL.GetValue by name, so these names must already be in the
            // lists, from AddZBExValue or the entry pages.
            root.SetAttribute("XiangMuMC", CommonBLL.GetValue(arrName, arrValue, "项目名称"));
            root.SetAttribute("BiaoDuanBM", CommonBLL.GetValue(arrName, arrValue, "标段编号"));
            root.SetAttribute("BiaoDuanMC", CommonBLL.GetValue(arrName, arrValue, "标段名称"));
            root.SetAttribute("ZhaoBiaoDL", CommonBLL.GetValue(arrName, arrValue, "招标代理"));
            root.SetAttribute("JianSheDW", CommonBLL.GetValue(arrName, arrValue, "招标人名称"));
            root.SetAttribute("TBDW", CommonBLL.GetValue(arrName, arrValue, "投标人名称"));
            root.SetAttribute("MachineKey", CommonBLL.getMachineKey());
            // Software name, check text and version are fixed literals; the same software name and
            // version are also written into the .KSNTF file.
            root.SetAttribute("SoftWare", "obbefen");
            root.SetAttribute("CheckNo", "江苏国泰新点软件有限公司约定");
            root.SetAttribute("Version", "4.0");
            root.SetAttribute("ZipContent", "1");
            xmlDoc.AppendChild(root);

            //1、获取短信、smtp、以及招标单位的数据
            AddJingJiBiaoElement(xmlDoc, root, model);
            //2、取得投标单位上传附件的信息（主体和联合体）
            AddBiaoshuElement(xmlDoc, root, arrName, arrValue, model, handle, jldgFiles, axPDF);
            //3、取得投标信息
            AddTBInfoElement(xmlDoc, root, arrName, arrValue);
            //4、取得投标信息明细
            AddTBExtInfoElement(xmlDoc, root, arrName, arrValue);
            // zipTBFile later packs the file from this exact path.
            var xmlPath = model.TempDir + "\\TB.xml";
            if (File.Exists(xmlPath))
            {
                File.Delete(xmlPath);
            }
            // If the old file is still there after the delete, the user is told and generation
            // stops with false.
            if (File.Exists(xmlPath))
            {
                MessageBox.Show("删除已存在投标文件出错，请联系客服解决！");
                return false;
            }
            xmlDoc.Save(xmlPath);
            return true;
        }

        /// <summary>
        /// Builds the BiaoShu section: creation and end dates, machine key, a check value and the
        /// project guid, then child elements for online credit files, signed bid PDFs, signed
        /// technical PDFs, an empty CheckContent and one YJQK per selected project row.
        /// </summary>
        private void AddBiaoshuElement(XmlDocument pDoc, XmlElement parentElement, ArrayList arrName,
            ArrayList arrValue, ProjectModel model, long handle, string[] jldgFiles, AxPDFReader axPDF)
        {
            var createDate = CommonBLL.GetValue(arrName, arrValue, "工程创建时间");
            // A missing creation time falls back to now; either way it is reparsed and rewritten
            // as yyyy-MM-ddTHH:mm:ss, so the hashed text below always has one layout.
            if (string.IsNullOrEmpty(createDate)) createDate = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            createDate = Convert.ToDateTime(createDate).ToString("yyyy-MM-ddTHH:mm:ss");
            var machineKey = CommonBLL.getMachineKey();
            // zbrCjk is the total price text, used here only in the check value.
            var zbrCjk = CommonBLL.GetValue(arrName, arrValue, "小写人民币");
            var lhtFlag = CommonBLL.GetValue(arrName, arrValue, "是否联合体投标");
            var templateName = CommonBLL.GetValue(arrName, arrValue, "模板类型");
            var isTBLiandheti = CommonBLL.GetValue(arrName, arrValue, "投标人是否联合体");
            //投标单位个数
            string tbdwCountStr = CommonBLL.GetValue(arrName, arrValue, "投标单位个数");
            // A missing unit count defaults to 2 for a joint bid and 1 otherwise; non-numeric text
            // makes Convert.ToInt32 throw.
            if (tbdwCountStr == "")
            {
                if (isTBLiandheti == "1")
                {
                    tbdwCountStr = "2";
                }
                else
                {
                    tbdwCountStr = "1";
                }
            }
            int tbdwCount = Convert.ToInt32(tbdwCountStr);
            // Only 是 counts as separated evaluation and award.
            var isPDFL = CommonBLL.GetValue(arrName, arrValue, "是否评定分离") == "是" ? true : false;
            var isXYCN = CommonBLL.GetValue(arrName, arrValue, "是否信用承诺");
            var biaoshuNode = pDoc.CreateElement("", "BiaoShu", "");
            biaoshuNode.SetAttribute("CreatBiaoShuDate", createDate);
            biaoshuNode.SetAttribute("EndBiaoShuDate", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
            biaoshuNode.SetAttribute("DogNum", machineKey);

            //格式化后的字符串内容，不然解密的时候会失败
            var toEncryptStr = zbrCjk + machineKey + createDate;
            // JiaoYanNumber is the MD5 of the price text, the machine key and the formatted date
            // concatenated in that order, so changing the date layout changes the value.
            biaoshuNode.SetAttribute("JiaoYanNumber", CommonBLL.StringMD5Value(toEncryptStr));

            //工程Guid
            biaoshuNode.SetAttribute("CreateGuid", CommonBLL.GetValue(arrName, arrValue, "工程Guid"));
            //上传附件节点
            getTBNetFileInfoElement(pDoc, biaoshuNode, arrName, arrValue); 
            //投标文件
            getTBFilesInfoElement(pDoc, biaoshuNode, model, lhtFlag, handle, templateName, axPDF, isPDFL, isXYCN);
            //投标文件（技术标部分）
            getTBFilesTechElement(pDoc, biaoshuNode, model, jldgFiles, handle, axPDF);
            //说明书
            getCheckContentElement(pDoc, biaoshuNode);

            //近年完成的类似项目情况表、正在设计和新承接的项目情况表
            {
                // The lead unit's project tables are always read; members' tables carry a number
                // from the second member on, e.g. i = 2 reads 联合体近年完成的类似项目情况表2.
                getYJQK(pDoc, biaoshuNode, CommonBLL.GetValue(arrName, arrValue, "近年完成的类似项目情况表"));
                getYJQK(pDoc, biaoshuNode, CommonBLL.GetValue(arrName, arrValue, "正在设计和新承接的项目情况表"));

                if (isTBLiandheti == "1")
                {
                    for (int i = 1; i < tbdwCount; i++)
                    {
                        string itemName = "联合体近年完成的类似项目情况表";
                        if (i > 1) itemName += i.ToString();
                        getYJQK(pDoc, biaoshuNode, CommonBLL.GetValue(arrName, arrValue, itemName));

                        itemName = "联合体正在设计和新承接的项目情况表";
                        if (i > 1) itemName += i.ToString();
                        getYJQK(pDoc, biaoshuNode, CommonBLL.GetValue(arrName, arrValue, itemName));
                    }
                }
            }

            // The section is attached only after all its children are built.
            parentElement.AppendChild(biaoshuNode);
        }

        private void AddJingJiBiaoElement(XmlDocument pDoc, XmlElement parentElement, ProjectModel model)
        {
            // JingJiBiao is emitted empty; nothing is written into it.
            XmlElement jjbNode = pDoc.CreateElement("", "JingJiBiao", "");
            parentElement.AppendChild(jjbNode);
        }

        /// <summary>
        /// 节点XmlNode下的字符串节点文本值
        /// </summary>
        /// <param name="parentNode"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        private string GetSingleNodeText(XmlNode parentNode, string xpath)
        {
            // Relative XPath from parentNode; a missing node gives "" instead of null, which the
            // string comparisons throughout this class rely on.
            XmlNode node = parentNode.SelectSingleNode(xpath);
            if (node == null) return "";
            return node.InnerText;
        }

        /// <summary>
        /// Builds TBNetFileInfo: one TBDWInfo listing each selected person and project row as a
        /// TBNetFileBT with its attachments, followed by one TBYeJiInfos per selected project row.
        /// The person marked chief appears under 总监人员表 and is left out of the ordinary personnel
        /// entries.
        /// </summary>
        private void getTBNetFileInfoElement(XmlDocument pDoc, XmlElement parentElement, ArrayList arrName, ArrayList arrValue)
        {
            XmlElement tbNetFileInfoNode = pDoc.CreateElement("", "TBNetFileInfo", "");
            XmlElement tbDWInfoNode = pDoc.CreateElement("", "TBDWInfo", "");
            // The lead unit's name and guid label the TBDWInfo block; joint members' rows are
            // listed inside the same block.
            tbDWInfoNode.SetAttribute("DWName", CommonBLL.GetValue(arrName, arrValue, "投标人名称"));
            tbDWInfoNode.SetAttribute("DWGuid", CommonBLL.GetValue(arrName, arrValue, "投标人Guid"));

            // Sequence number shared by all TBNetFileBT entries, starting at 1 and increased only
            // for rows actually written.
            int xh = 1;
            var isTBLiandheti = CommonBLL.GetValue(arrName, arrValue, "投标人是否联合体");
            string xmjlSource = CommonBLL.GetValue(arrName, arrValue, "项目经理来源");

            //投标单位个数
            string tbdwCountStr = CommonBLL.GetValue(arrName, arrValue, "投标单位个数");
            if (tbdwCountStr == "")
            {
                if (isTBLiandheti == "1")
                {
                    tbdwCountStr = "2";
                }
                else
                {
                    tbdwCountStr = "1";
                }
            }
            int tbdwCount = Convert.ToInt32(tbdwCountStr);

            // 总监人员表 is not a stored table; it is resolved below to the personnel table of the unit
            // named in 项目经理来源. Members' tables are added per member for joint bids.
            List<string> keyList = new List<string>(new string[] { "总监人员表", "监理人员表", "近年完成的类似项目情况表", "正在设计和新承接的项目情况表" });
            if (isTBLiandheti == "1")
            {
                // Member names are added per member up to five, e.g. three units add the
                // unnumbered 联合体 names and the ones ending in 2.
                for (int i = 1; i < tbdwCount; i++)
                {
                    if (i == 1)
                    {
                        keyList.AddRange(new string[] { "联合体监理人员表", "联合体近年完成的类似项目情况表", "联合体正在设计和新承接的项目情况表" });
                    }
                    else if (i == 2)
                    {
                        keyList.AddRange(new string[] { "联合体监理人员表2", "联合体近年完成的类似项目情况表2", "联合体正在设计和新承接的项目情况表2" });
                    }
                    else if (i == 3)
                    {
                        keyList.AddRange(new string[] { "联合体监理人员表3", "联合体近年完成的类似项目情况表3", "联合体正在设计和新承接的项目情况表3" });
                    }
                    else if (i == 4)
                    {
                        keyList.AddRange(new string[] { "联合体监理人员表4", "联合体近年完成的类似项目情况表4", "联合体正在设计和新承接的项目情况表4" });
                    }
                    else if (i == 5)
                    {
                        keyList.AddRange(new string[] { "联合体监理人员表5", "联合体近年完成的类似项目情况表5", "联合体正在设计和新承接的项目情况表5" });
                    }
                }
            }
            foreach (var tbNetFileKey in keyList)
            {
                string jsonStr = "";
                if (tbNetFileKey == "总监人员表")
                {
                    // The chief comes from the lead unit's table unless a joint bid names a member
                    // as the source, e.g. 联合体单位2 reads 联合体监理人员表2.
                    var orgKey = "监理人员表";
                    if (isTBLiandheti == "1")
                    {
                        if (xmjlSource == "联合体单位1") orgKey = "联合体监理人员表";
                        else if (xmjlSource == "联合体单位2") orgKey = "联合体监理人员表2";
                        else if (xmjlSource == "联合体单位3") orgKey = "联合体监理人员表3";
                        else if (xmjlSource == "联合体单位4") orgKey = "联合体监理人员表4";
                        else if (xmjlSource == "联合体单位5") orgKey = "联合体监理人员表5";
                    }
                    jsonStr = CommonBLL.GetValue(arrName, arrValue, orgKey);
                }
                else
                {
                    jsonStr = CommonBLL.GetValue(arrName, arrValue, tbNetFileKey);
                }

                // Empty or missing JSON becomes an empty Rows set, so that key contributes
                // nothing.
                var doc = DeserializeTBSelectedRow(jsonStr);
                var root = doc.DocumentElement;
                if (root == null) continue;
                var itemNodeList = root.SelectNodes("Rows");
                if (itemNodeList == null) continue;

                foreach (XmlNode node in itemNodeList)
                {
                    // The chief entry keeps only isZongjian rows and every personnel table drops
                    // them, so one person is never listed twice. Every row must also be selected.
                    if (tbNetFileKey == "总监人员表" && GetSingleNodeText(node, "isZongjian") != "true")
                    {
                        continue;
                    }
                    if (tbNetFileKey == "监理人员表" && GetSingleNodeText(node, "isZongjian") == "true")
                    {
                        continue;
                    }
                    if (tbNetFileKey == "联合体监理人员表" && GetSingleNodeText(node, "isZongjian") == "true")
                    {
                        continue;
                    }
                    if (tbNetFileKey == "联合体监理人员表2" && GetSingleNodeText(node, "isZongjian") == "true")
                    {
                        continue;
                    }
                    if (tbNetFileKey == "联合体监理人员表3" && GetSingleNodeText(node, "isZongjian") == "true")
                    {
                        continue;
                    }
                    if (tbNetFileKey == "联合体监理人员表4" && GetSingleNodeText(node, "isZongjian") == "true")
                    {
                        continue;
                    }
                    if (tbNetFileKey == "联合体监理人员表5" && GetSingleNodeText(node, "isZongjian") == "true")
                    {
                        continue;
                    }

                    if (GetSingleNodeText(node, "isSelect") != "true")
                        continue;

                    string zlmc = "";
                    string zllx = "";
                    string attachName = "";
                    // The row's RowGuid becomes NameGuid.
                    string nameGuid = GetSingleNodeText(node, "RowGuid");

                    XmlNodeList childNodes = null;
                    XmlElement tbFileNode = pDoc.CreateElement("", "TBNetFileBT", "");
                    tbFileNode.SetAttribute("Xh", xh.ToString());

                    // ZLLX codes: A1 for the chief, A2 for staff, A3 for projects; Name is the
                    // person's name or the project's section name.
                    switch (tbNetFileKey)
                    {
                        case "总监人员表":
                            zlmc = "项目负责人";
                            zllx = "A1";
                            attachName = GetSingleNodeText(node, "ZJName");
                            childNodes = node.SelectNodes("ZJAttach");
                            break;
                        case "监理人员表":
                        case "联合体监理人员表":
                        case "联合体监理人员表2":
                        case "联合体监理人员表3":
                        case "联合体监理人员表4":
                        case "联合体监理人员表5":
                            zlmc = "项目人员";
                            zllx = "A2";
                            attachName = GetSingleNodeText(node, "ZJName");
                            childNodes = node.SelectNodes("ZJAttach");
                            break;
                        case "近年完成的类似项目情况表":
                        case "联合体近年完成的类似项目情况表":
                        case "联合体近年完成的类似项目情况表2":
                        case "联合体近年完成的类似项目情况表3":
                        case "联合体近年完成的类似项目情况表4":
                        case "联合体近年完成的类似项目情况表5":
                            zlmc = "业绩信息";
                            zllx = "A3";
                            attachName = GetSingleNodeText(node, "BiaoDuanName");
                            childNodes = node.SelectNodes("QyYeJiAttach");
                            break;
                        case "正在设计和新承接的项目情况表":
                        case "联合体正在设计和新承接的项目情况表":
                        case "联合体正在设计和新承接的项目情况表2":
                        case "联合体正在设计和新承接的项目情况表3":
                        case "联合体正在设计和新承接的项目情况表4":
                        case "联合体正在设计和新承接的项目情况表5":
                            zlmc = "业绩信息";
                            zllx = "A3";
                            attachName = GetSingleNodeText(node, "BiaoDuanName");
                            childNodes = node.SelectNodes("QyYeJiAttach");
                            break;
                    }
                    xh++;
                    tbFileNode.SetAttribute("ZLMC", zlmc);
                    tbFileNode.SetAttribute("ZLLX", zllx);
                    tbFileNode.SetAttribute("Name", attachName);
                    tbFileNode.SetAttribute("NameGuid", nameGuid);
                    // Attachments become TBNetFileMX children numbered from 1 within this entry.
                    getTBNetFileMX(pDoc, tbFileNode, childNodes);
                    tbDWInfoNode.AppendChild(tbFileNode);
                }
            }

            tbNetFileInfoNode.AppendChild(tbDWInfoNode);

            //******************业绩表信息******************
            xh = 0;
            // Second pass over the project tables only; numbering restarts and is pre-incremented,
            // so the first TBYeJiInfos gets Xh 1.
            keyList = new List<string>(new string[] { "近年完成的类似项目情况表", "正在设计和新承接的项目情况表" });
            if (isTBLiandheti == "1")
            {
                for (int i = 1; i < tbdwCount; i++)
                {
                    if (i == 1)
                    {
                        keyList.AddRange(new string[] { "联合体近年完成的类似项目情况表", "联合体正在设计和新承接的项目情况表" });
                    }
                    else if (i == 2)
                    {
                        keyList.AddRange(new string[] { "联合体近年完成的类似项目情况表2", "联合体正在设计和新承接的项目情况表2" });
                    }
                    else if (i == 3)
                    {
                        keyList.AddRange(new string[] { "联合体近年完成的类似项目情况表3", "联合体正在设计和新承接的项目情况表3" });
                    }
                    else if (i == 4)
                    {
                        keyList.AddRange(new string[] { "联合体近年完成的类似项目情况表4", "联合体正在设计和新承接的项目情况表4" });
                    }
                    else if (i == 5)
                    {
                        keyList.AddRange(new string[] { "联合体近年完成的类似项目情况表5", "联合体正在设计和新承接的项目情况表5" });
                    }
                }
            }
            // Same member naming as above, so each selected project row yields one TBYeJiInfos.
            foreach (var tbNetFileKey in keyList)
            {
                string jsonStr = CommonBLL.GetValue(arrName, arrValue, tbNetFileKey);
                var doc = DeserializeTBSelectedRow(jsonStr);
                XmlNode root = doc.DocumentElement;
                if (root == null) continue;
                XmlNodeList itemNodeList = root.SelectNodes("Rows");
                if (itemNodeList == null) continue;
                foreach (XmlNode node in itemNodeList)
                {
                    if (GetSingleNodeText(node, "isSelect") != "true")
                        continue;
                    double money = 0;
                    try
                    {
                        // The contract price is divided by 10000: 1234567 becomes 123.4567,
                        // written as 123.46 by the 0.## format; missing or non-numeric text gives
                        // 0.
                        double.TryParse(GetSingleNodeText(node, "hetongPrice"), out money);
                        money = money / 10000;
                    }
                    catch { }

                    XmlElement tbFileNode = pDoc.CreateElement("", "TBYeJiInfos", "");
                    xh++;
                    tbFileNode.SetAttribute("Xh", xh.ToString());
                    tbFileNode.SetAttribute("GcName", GetSingleNodeText(node, "BiaoDuanName"));
                    tbFileNode.SetAttribute("WTname", GetSingleNodeText(node, "JianSheDanWeiName"));
                    tbFileNode.SetAttribute("GcPrice", money.ToString("0.##"));
                    tbFileNode.SetAttribute("ZbDate", GetSingleNodeText(node, "ZhongBiaoDate"));
                    tbFileNode.SetAttribute("ZjName", GetSingleNodeText(node, "PName1"));
                    tbFileNode.SetAttribute("YeJiMark", GetSingleNodeText(node, "remark"));
                    tbNetFileInfoNode.AppendChild(tbFileNode);
                }
            }
            //******************End业绩表信息******************

            parentElement.AppendChild(tbNetFileInfoNode);
        }

        /// <summary>
        /// One TBNetFileMX per attachment with name, type and date, each holding a single
        /// TBScanFileMX (Xh 1) with the file id and guid. Nothing is written for a null or empty
        /// list.
        /// </summary>
        private void getTBNetFileMX(XmlDocument pDoc, XmlElement parentElement, XmlNodeList attachNodes)
        {

            if (attachNodes == null || attachNodes.Count == 0) return;
            int xh = 1;
            foreach (XmlNode attachNode in attachNodes)
            {
                XmlElement tbFileNode = pDoc.CreateElement("", "TBNetFileMX", "");
                tbFileNode.SetAttribute("Xh", xh.ToString());
                tbFileNode.SetAttribute("ZLMC", GetSingleNodeText(attachNode, "FileName"));
                tbFileNode.SetAttribute("ZLLX", GetSingleNodeText(attachNode, "JSGC_FileType"));
                tbFileNode.SetAttribute("ZLYXQ", GetSingleNodeText(attachNode, "OperateDate"));
                XmlElement tbFileScanNode = pDoc.CreateElement("", "TBScanFileMX", "");
                tbFileScanNode.SetAttribute("Xh", "1");
                tbFileScanNode.SetAttribute("FileID", GetSingleNodeText(attachNode, "Row_ID"));
                tbFileScanNode.SetAttribute("FileGuid", GetSingleNodeText(attachNode, "FileGuid"));
                tbFileNode.AppendChild(tbFileScanNode);
                parentElement.AppendChild(tbFileNode);
                xh++;
            }
        }

        /// <summary>
        /// Lists the fixed bid parts as parallel sequence, file-name and type lists, then emits a
        /// signed TBFiles entry for each part whose PDF exists in TempDir\BiaoShu. Missing files
        /// are skipped silently; a file that fails PDF validation shows a message and throws,
        /// aborting TB.xml.
        /// </summary>
        public void getTBFilesInfoElement(XmlDocument pDoc, XmlElement parentElement, ProjectModel model,
            string isLianheti, long handle, string templateName, AxPDFReader axPDF, bool isPdfl, string sfXycn)
        {
            List<string> XhList = new List<string>();
            List<string> FileNameList = new List<string>();
            List<string> TBFileLxList = new List<string>();
            XhList.Add("0");
            FileNameList.Add("投标文件封面");
            TBFileLxList.Add("0");
            XhList.Add("1");
            FileNameList.Add("投标函及投标函附录");
            TBFileLxList.Add("1");
            XhList.Add("2");
            FileNameList.Add("法定代表人身份证明");
            TBFileLxList.Add("2");
            XhList.Add("3");
            FileNameList.Add("授权委托书");
            TBFileLxList.Add("3");
            // Optional parts: the joint agreement (4) only for joint bids, 定标材料 (10) only when
            // isPdfl, the credit-commitment letter (11) only when sfXycn is 是. Number 8 is absent
            // here; technical files carry type 8 in getTBFilesTechElement.
            if (isLianheti == "1")
            {
                XhList.Add("4");
                FileNameList.Add("联合体协议书");
                TBFileLxList.Add("4");
            }
            XhList.Add("5");
            FileNameList.Add("投标保证金");
            TBFileLxList.Add("5");
            XhList.Add("6");
            // The fee-list file is named after the template, e.g. 勘察费用清单.pdf for survey bids.
            FileNameList.Add(templateName + "费用清单");
            TBFileLxList.Add("6");
            XhList.Add("7");
            FileNameList.Add("资格审查资料");
            TBFileLxList.Add("7");
            XhList.Add("9");
            FileNameList.Add("其他资料");
            TBFileLxList.Add("9");
            if (isPdfl)
            {
                XhList.Add("10");
                FileNameList.Add("定标材料");
                TBFileLxList.Add("10");
            }
            if (sfXycn == "是")
            {
                XhList.Add("11");
                FileNameList.Add("投标减免缴纳投标保证金信用承诺书");
                TBFileLxList.Add("11");
            }
            // Signing agent and certificate text are fetched once and reused for every file.
            CryptoAgent tbSignSC = UsbKeyBLL.GetSignSC(handle);
            string signCertContent = UsbKeyBLL.GetSignCertContent(tbSignSC);
            for (int i = 0; i < XhList.Count; i++)
            {
                // The PDF name is the part name plus .pdf, e.g. 投标保证金.pdf.
                var fileName = FileNameList[i] + ".pdf";
                var tenderName = Path.Combine(model.TempDir + "\\BiaoShu", fileName);
                if (!File.Exists(tenderName)) continue;
                // Each file is checked through the reader control before it is signed.
                if (!PDFHelper.IsPdfFileOk(axPDF, tenderName))
                {
                    MessageBox.Show("验证PDF文件【" + Path.GetFileName(tenderName) + "】出现错误，请联系软件客服人员解决！");
                    throw new Exception("验证PDF文件出错！");
                }

                XmlElement tbFilesNode = pDoc.CreateElement("", "TBFiles", "");
                tbFilesNode.SetAttribute("Xh", XhList[i]);
                tbFilesNode.SetAttribute("FileName", FileNameList[i]);
                tbFilesNode.SetAttribute("TenderName", fileName);
                tbFilesNode.SetAttribute("TBFileLx", TBFileLxList[i]);
                tbFilesNode.SetAttribute("FileType", "1");
                // FileCatalog is 1. followed by the type, e.g. 1.5 for the guarantee.
                tbFilesNode.SetAttribute("FileCatalog", "1." + TBFileLxList[i]);
                //生成文件哈希值
                tbFilesNode.SetAttribute("FileSignature", UsbKeyBLL.GetFileSignature(tenderName, tbSignSC, signCertContent));
                // Each entry stores the file signature, the signer's certificate text and the hash
                // from CommonBLL.GetFileSHA1Hash.
                tbFilesNode.SetAttribute("PbSignatureKey", signCertContent);
                tbFilesNode.SetAttribute("Ehash", CommonBLL.GetFileSHA1Hash(tenderName, tbSignSC));
                parentElement.AppendChild(tbFilesNode);
            }
        }

        /// <summary>
        /// Adds a signed TBFilesTech entry for each technical file. Each jldgFiles item is a
        /// display name and a path relative to TempDir separated by a form feed; items whose file
        /// is missing are skipped and use no number.
        /// </summary>
        private void getTBFilesTechElement(XmlDocument pDoc, XmlElement parentElement, ProjectModel model, string[] jldgFiles,
            long handle, AxPDFReader axPDF)
        {
            int pbxh = 0;
            // Without technical files no TBFilesTech entries are written.
            if (jldgFiles == null || jldgFiles.Length == 0) return;
            CryptoAgent tbSignSC = UsbKeyBLL.GetSignSC(handle);
            string signCertContent = UsbKeyBLL.GetSignCertContent(tbSignSC);
            for (int i = 0; i < jldgFiles.Length; i++)
            {
                var szps = jldgFiles[i].Split('\f');
                // An item without a form feed has no szps[1], and indexing it throws
                // IndexOutOfRangeException.
                string path = Path.Combine(model.TempDir, szps[1]);
                if (!File.Exists(path)) continue;
                if (!PDFHelper.IsPdfFileOk(axPDF, path))
                {
                    MessageBox.Show("验证PDF文件【" + Path.GetFileName(path) + "】出现错误，请联系软件客服人员解决！");
                    throw new Exception("验证PDF文件出错！");
                }
                pbxh++;
                string fileName = szps[0];
                fileName = CommonBLL.GetRealFileName(fileName);
                // TenderName drops the BiaoShu\ prefix and keeps any further subfolder.
                string tenderName = szps[1].Replace("BiaoShu\\", "");
                XmlElement tbFilesNode = pDoc.CreateElement("", "TBFilesTech", "");
                tbFilesNode.SetAttribute("Xh", pbxh.ToString());
                tbFilesNode.SetAttribute("FileName", fileName);
                tbFilesNode.SetAttribute("TBFileLx", "8");
                tbFilesNode.SetAttribute("FileType", "1");
                tbFilesNode.SetAttribute("FileSignature", UsbKeyBLL.GetFileSignature(path, tbSignSC, signCertContent));
                tbFilesNode.SetAttribute("PbSignatureKey", signCertContent);
                // Catalog numbers are padded to two digits: the third existing file gets 1.03.
                tbFilesNode.SetAttribute("FileCatalog", "1." + pbxh.ToString().PadLeft(2, '0'));
                tbFilesNode.SetAttribute("Ehash", CommonBLL.GetFileSHA1Hash(path, tbSignSC));
                tbFilesNode.SetAttribute("TenderName", tenderName);
                parentElement.AppendChild(tbFilesNode);
            }

        }

        public void getCheckContentElement(XmlDocument pDoc, XmlElement parentElement)
        {
            // Emitted empty.
            XmlElement tbFilesNode = pDoc.CreateElement("", "CheckContent", "");
            parentElement.AppendChild(tbFilesNode);
        }

        /// <summary>
        /// Adds one YJQK per selected row of a project-table JSON, with its guid, section name,
        /// project manager name and attachments; empty JSON adds nothing.
        /// </summary>
        private void getYJQK(XmlDocument pDoc, XmlElement parentElement, string yjJSON)
        {
            if (string.IsNullOrEmpty(yjJSON)) return;
            var doc = DeserializeTBSelectedRow(yjJSON);
            XmlNode root = doc.DocumentElement;
            if (root == null) return;
            XmlNodeList itemNodeList = root.SelectNodes("Rows");
            if (itemNodeList == null || itemNodeList.Count == 0) return;
            foreach (XmlNode node in itemNodeList)
            {
                if (GetSingleNodeText(node, "isSelect") != "true")
                    continue;

                XmlElement tbFileNode = pDoc.CreateElement("", "YJQK", "");
                tbFileNode.SetAttribute("YeJiGuid", GetSingleNodeText(node, "RowGuid"));
                tbFileNode.SetAttribute("XMMC", GetSingleNodeText(node, "BiaoDuanName"));
                tbFileNode.SetAttribute("PMName", GetSingleNodeText(node, "PName"));
                getYJQKAttach(pDoc, tbFileNode, node.SelectNodes("QyYeJiAttach"));
                parentElement.AppendChild(tbFileNode);
            }
        }

        private void getYJQKAttach(XmlDocument pDoc, XmlElement parentElement, XmlNodeList attachNodes)
        {

            if (attachNodes == null || attachNodes.Count == 0) return;
            foreach (XmlNode attachNode in attachNodes)
            {
                XmlElement tbFileNode = pDoc.CreateElement("", "XMZL", "");
                // ZLMC holds the attachment's file-type code here, not its file name as in
                // getTBNetFileMX.
                tbFileNode.SetAttribute("ZLMC", GetSingleNodeText(attachNode, "JSGC_FileType"));
                tbFileNode.SetAttribute("ZLYXQ", GetSingleNodeText(attachNode, "OperateDate"));
                XmlElement tbFileScanNode = pDoc.CreateElement("", "Guid", "");
                tbFileScanNode.SetAttribute("Guid", GetSingleNodeText(attachNode, "FileGuid"));
                tbFileNode.AppendChild(tbFileScanNode);
                parentElement.AppendChild(tbFileNode);
            }

        }

        /// <summary>
        /// Appends TBInfo entries numbered 1 to 9 in fixed order: price, project lead, legal
        /// representative and agent, service period, lead guid, qualifications, guarantee method,
        /// credit commitment and guarantee-letter type.
        /// </summary>
        public void AddTBInfoElement(XmlDocument pDoc, XmlElement parentElement, ArrayList arrName, ArrayList arrValue)
        {
            XmlElement tbInfoNode = null;

            //费率报价和总价报价
            if (CommonBLL.GetValue(arrName, arrValue, "报价方式") == "1")
            {
                // 报价方式 1 means a rate bid, so entry 1 holds the rate in %; any other value writes
                // the total price in 元.
                tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
                tbInfoNode.SetAttribute("Xh", "1");
                tbInfoNode.SetAttribute("Key", "费率报价");
                tbInfoNode.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "费率"));
                tbInfoNode.SetAttribute("KeyExt", "%");
                tbInfoNode.SetAttribute("KeyType", "Tbfl");
                parentElement.AppendChild(tbInfoNode);
            }
            else
            {
                tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
                tbInfoNode.SetAttribute("Xh", "1");
                tbInfoNode.SetAttribute("Key", "投标总价");
                tbInfoNode.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "小写人民币"));
                tbInfoNode.SetAttribute("KeyExt", "元");
                tbInfoNode.SetAttribute("KeyType", "Tbzj");
                parentElement.AppendChild(tbInfoNode);
            }

            //项目负责人
            tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
            tbInfoNode.SetAttribute("Xh", "2");
            tbInfoNode.SetAttribute("Key", "投标项目负责人");
            tbInfoNode.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "项目负责人姓名"));
            tbInfoNode.SetAttribute("KeyExt", "");
            tbInfoNode.SetAttribute("KeyType", "Pm");
            parentElement.AppendChild(tbInfoNode);

            //法人
            var fr = CommonBLL.GetValue(arrName, arrValue, "法人姓名");
            var agentFr = CommonBLL.GetValue(arrName, arrValue, "代理人姓名");
            // An agent name is appended after 、, e.g. A and B give A、B; without an agent only the
            // legal representative is written.
            if (!string.IsNullOrEmpty(agentFr))
            {
                fr = fr + "、" + agentFr;
            }
            tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
            tbInfoNode.SetAttribute("Xh", "3");
            tbInfoNode.SetAttribute("Key", "法定代表人、授权委托人");
            tbInfoNode.SetAttribute("Value", fr);
            tbInfoNode.SetAttribute("KeyExt", "");
            tbInfoNode.SetAttribute("KeyType", "Fr");
            parentElement.AppendChild(tbInfoNode);

            //服务期
            tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
            tbInfoNode.SetAttribute("Xh", "4");
            tbInfoNode.SetAttribute("Key", "服务期");
            tbInfoNode.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "设计服务期限"));
            tbInfoNode.SetAttribute("KeyExt", "天");
            tbInfoNode.SetAttribute("KeyType", "Fwq");
            parentElement.AppendChild(tbInfoNode);

            tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
            tbInfoNode.SetAttribute("Xh", "5");
            tbInfoNode.SetAttribute("Key", "投标项目负责人Guid");
            tbInfoNode.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "项目负责人Guid"));
            tbInfoNode.SetAttribute("KeyExt", "");
            tbInfoNode.SetAttribute("KeyType", "PmGuid");
            parentElement.AppendChild(tbInfoNode);

            string zzData = "";
            // Zero-provision bids report the electronic qualifications, others the
            // qualification-level table, both turned into text by YDWord.
            if (CommonBLL.GetValue(arrName, arrValue, "是否零提供") =="1")
            {
                zzData = YDWord.GetDzQyzzContentsToTBXml(CommonBLL.GetValue(arrName, arrValue, "电子企业资质表"));
            }
            else
            {
                zzData = YDWord.GetZizhiLevelContentsToTBXml(CommonBLL.GetValue(arrName, arrValue, "资质等级表"));
            }
            tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
            tbInfoNode.SetAttribute("Xh", "6");
            tbInfoNode.SetAttribute("Key", "企业资质");
            tbInfoNode.SetAttribute("Value", zzData);
            tbInfoNode.SetAttribute("KeyExt", "");
            tbInfoNode.SetAttribute("KeyType", "Qyzz");
            parentElement.AppendChild(tbInfoNode);

            // 保证金缴纳方式
            tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
            tbInfoNode.SetAttribute("Xh", "7");
            tbInfoNode.SetAttribute("Key", "保证金缴纳方式");
            tbInfoNode.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "保证金缴纳方式"));
            tbInfoNode.SetAttribute("KeyExt", "");
            tbInfoNode.SetAttribute("KeyType", "bzjjnfs");
            parentElement.AppendChild(tbInfoNode);
            //是否信用承诺
            string isXycn = CommonBLL.GetValue(arrName, arrValue, "是否信用承诺");
            tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
            tbInfoNode.SetAttribute("Xh", "8");
            tbInfoNode.SetAttribute("Key", "信用承诺");
            tbInfoNode.SetAttribute("Value", isXycn);
            tbInfoNode.SetAttribute("KeyExt", "");
            tbInfoNode.SetAttribute("KeyType", "xycn");
            parentElement.AppendChild(tbInfoNode);

            //保函类型：银行保函，保险保单，担保保函
            string bhlx = CommonBLL.GetValue(arrName, arrValue, "保函类型");
            tbInfoNode = pDoc.CreateElement("", "TBInfo", "");
            tbInfoNode.SetAttribute("Xh", "9");
            tbInfoNode.SetAttribute("Key", "保函类型");
            tbInfoNode.SetAttribute("Value", bhlx);
            tbInfoNode.SetAttribute("KeyExt", "");
            tbInfoNode.SetAttribute("KeyType", "bhlx");
            parentElement.AppendChild(tbInfoNode);
        }

        public void AddTBExtInfoElement(XmlDocument pDoc, XmlElement parentElement, ArrayList arrName, ArrayList arrValue)
        {
            // 招标方式 资格审查方式
            XmlElement tbInfoNode = pDoc.CreateElement("", "TBExtInfo", "");

            // 招标方式
            XmlElement tbInfoMxNode = pDoc.CreateElement("", "TBExtInfoMX", "");
            // Two TBExtInfoMX entries, tendering method and prequalification method, share one
            // TBExtInfo wrapper.
            tbInfoMxNode.SetAttribute("Xh", "1");
            tbInfoMxNode.SetAttribute("Key", "招标方式");
            tbInfoMxNode.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "招标方式"));
            tbInfoMxNode.SetAttribute("KeyExt", "");
            tbInfoMxNode.SetAttribute("KeyType", "zbfs");
            tbInfoNode.AppendChild(tbInfoMxNode);

            // 资格审查方式
            tbInfoMxNode = pDoc.CreateElement("", "TBExtInfoMX", "");
            tbInfoMxNode.SetAttribute("Xh", "2");
            tbInfoMxNode.SetAttribute("Key", "资格审查方式");
            tbInfoMxNode.SetAttribute("Value", CommonBLL.GetValue(arrName, arrValue, "资格审查方式"));
            tbInfoMxNode.SetAttribute("KeyExt", "");
            tbInfoMxNode.SetAttribute("KeyType", "zgscfs");
            tbInfoNode.AppendChild(tbInfoMxNode);

            parentElement.AppendChild(tbInfoNode);
        }

        /// <summary>
        /// Runs generateTBXML and turns its result into a message: "" on success, a failure text
        /// when the old TB.xml could not be removed. Exceptions, such as a PDF failing validation,
        /// are not caught here.
        /// </summary>
        public string ValidateTBXml(ArrayList arrName, ArrayList arrValue, ProjectModel model,
            long handle, string[] jldgFiles, AxPDFReader axPDF)
        {
            GC.Collect();
            string msg = "";
            var isPass = this.generateTBXML(arrName, arrValue, model, handle, jldgFiles, axPDF);
            if (isPass == false)
            {
                msg = "生成投标文件失败！";
            }
            return msg;
        }

        /// <summary>
        /// 生成投标文件的zip和ksnt文件
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool generateTBFileNew(ArrayList arrName, ArrayList arrValue, ProjectModel model, CommonBLL.KeyType keyType, long handle)
        {
            // Produces the submitted bid: checks the machine key, loads the signing and encryption
            // certificates, zips TempDir, encrypts the zip, writes the .KSNTF file in ProjectDir,
            // decrypts it again to prove it opens, and copies the plain zip to a .nKSNTF file.
            // TB.xml must already exist. Returns false on a user cancel or a failed check.
            GC.Collect();
            var machineKey = CommonBLL.getMachineKey();
            string m_strProjectPath = model.TempDir;

            // Flags for the three machine-key parts, cleared when a part is empty.
            bool checkMac = true;
            bool checkDisk = true;
            bool checkCpu = true;
            string validateMsg = "";
            // The machine key is split on @ into MAC, disk id and CPU id positions, and each empty
            // position is recorded. Example: aa@@cc leaves only the disk id missing, and the
            // message becomes 正常，但未取得硬盘ID。
            string[] keyAry = machineKey.Split('@');
            for (var i = 0; i < keyAry.Length; i++)
            {
                if (keyAry[i] == "")
                {
                    if (i == 0)
                    {
                        checkMac = false;
                        validateMsg += "未取得MAC；";
                    }
                    else if (i == 1)
                    {
                        checkDisk = false;
                        validateMsg += "未取得硬盘ID；";
                    }
                    else if (i == 2)
                    {
                        checkCpu = false;
                        validateMsg += "未取得CpuID；";
                    }

                }
            }
            // Combinations matched by none of the branches keep the accumulated text; e.g. MAC and
            // CPU missing with a disk id shows 未取得MAC；未取得CpuID；.
            if (!string.IsNullOrEmpty(validateMsg))
            {
                if (!checkMac && !checkDisk) //没取到计算机对应硬盘ID和MAC
                {
                    validateMsg = "未取得MAC和硬盘ID,存在重大风险。";
                }
                else if (!checkMac && checkDisk != false && checkCpu) //只取到xp系统上的机器唯一码 ，vista系统处理方式一样
                {
                    validateMsg = "未取得MAC,存在风险。";
                }
                else if (checkMac && checkCpu && !checkDisk) //XP下跟网卡配置相关
                {
                    validateMsg = "正常，但未取得硬盘ID。";
                }

                // A Yes/No dialog; No stops before any file is written.
                var dr = MessageBox.Show(validateMsg + "是否继续生成？", "获取机器码", MessageBoxButtons.YesNo);
                if (dr == DialogResult.No)
                {
                    return false;
                }
            }


            CryptoAgent tbsignsc = null;
            CryptoAgent tbencryptsc = null;
            string tbsigncontent = "";
            // Any failure while reading certificates from the key is reported and stops
            // generation.
            try
            {
                //投标人的签名证书
                tbsignsc = UsbKeyBLL.GetSignSC(handle);
                tbsigncontent = UsbKeyBLL.GetSignCertContent(tbsignsc);

                //投标人的加密证书
                tbencryptsc = UsbKeyBLL.GetEnCryptSC(handle);
            }
            catch
            {
                MessageBox.Show("获取加密锁证书失败，请确认是否插入正确的加密锁！");
                return false;
            }
            // Certificate texts are read again for the comparison below and for the .KSNTF
            // elements.
            var tbSignCert = UsbKeyBLL.GetSignCertContent(tbsignsc);
            var tbEncryptCert = UsbKeyBLL.GetEnCryptCertContent(tbencryptsc);
            //投标文件使用同一证书签名和加密的，会导致开标时先用管理器解密，会失败dec_err_3
            if (tbSignCert == tbEncryptCert)
            {
                var dr = MessageBox.Show("当前获取到的加密证书与签名证书相同，可能会导致开标现场解密失败而无法开标，请联系江苏益得客服，确认CA锁中证书是否正常，加密锁驱动版本是否安装正确！是否继续生成？", "证书验证提醒", MessageBoxButtons.YesNo);
                if (dr == DialogResult.No)
                {
                    return false;
                }
            }


            // The plain zip is TempDir\tb.zip; RSAEncrypt writes tb.zip.enc beside it, which is
            // the same path as binStrPath below.
            string zipFileName = m_strProjectPath + "\\tb.zip";
            // TB.xml, BiaoShu and JingJiBiao are packed into tb.zip.
            bool result = zipTBFile(m_strProjectPath, model.ProjectDir, zipFileName);
            if (!result) return false;


            //生成投标文件内容
            string extName = "KSNTF";
            // The .KSNTF file sits in ProjectDir and is named after the project; any old one is
            // deleted so the append-mode writer starts with an empty file.
            string tbxmlFilePath = model.ProjectDir + "\\" + Path.GetFileNameWithoutExtension(model.ProjectName) + "." + extName;
            tbxmlFilePath = Path.Combine(model.ProjectDir, Path.GetFileName(tbxmlFilePath));

            if (File.Exists(tbxmlFilePath)) File.Delete(tbxmlFilePath);
            StreamWriter logw = new StreamWriter(tbxmlFilePath, true);

            // Elements are written as raw text in this order; ValidTbFile later reads
            // TBREncryptPublicKey, DigitalEnvelope and the Cryptograph element back from the
            // finished file.
            WriteXmlData(logw, "<?xml version=\"1.0\" encoding=\"utf-8\"?><TBFile>");
            WriteXmlData(logw, "UseZBFileGuid", CommonBLL.GetValue(arrName, arrValue, "招标Guid"));
            //生成文件管理信息 MachineKey + BidPrice + CreatDate
            string createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // FileGLGuid is the MD5 of price, machine key and this date; the date here uses a
            // space separator, unlike the T layout in TB.xml.
            string toEncryptStr = CommonBLL.GetValue(arrName, arrValue, "小写人民币") + machineKey + createDate;
            string fileGLGuid = CommonBLL.StringMD5Value(toEncryptStr);
            WriteXmlData(logw, "FileGLGuid", fileGLGuid);
            //CA编号
            WriteXmlData(logw, "UserIdentifier", UsbKeyBLL.GetSelCertOperNo(keyType));

            //投标文件加密
            string zbrPublicKey = CommonBLL.GetValue(arrName, arrValue, "招标人公钥");

            //投标文件加密前先获取到二次加密的dec字符串
            string strDE = "";
            // Encrypts the zip and returns the enveloped key data; strDE receives the plain string
            // that was enveloped, kept for ValidTbFile to compare.
            string digitalSignal = this.RSAEncrypt(zipFileName, m_strProjectPath, handle, out strDE);
            //保存加密的投标文件
            string binStrPath = zipFileName + ".enc";
            // Passes the open writer and the .enc path to CommonBLL.WriteEstring; its returned
            // hash is written as Ehash below.
            string strHash = CommonBLL.WriteEstring(logw, binStrPath, tbencryptsc); //对加密的投标文件流生成hash

            //投标人进行数字签名
            WriteXmlData(logw, "TBFileDigitalSignal", UsbKeyBLL.GetFileSignature(zipFileName, tbsignsc, tbsigncontent));

            WriteXmlData(logw, "ZBREncryptPublicKey", zbrPublicKey);
            // TBRPublicKey is the signing certificate and TBREncryptPublicKey the encryption
            // certificate; ValidTbFile checks the latter against the key.
            WriteXmlData(logw, "TBRPublicKey", tbSignCert);
            WriteXmlData(logw, "TBREncryptPublicKey", tbEncryptCert);
            // DigitalEnvelope carries the envelope returned by RSAEncrypt.
            WriteXmlData(logw, "DigitalEnvelope", digitalSignal);
            WriteXmlData(logw, "BiaoDuanNo", CommonBLL.GetValue(arrName, arrValue, "标段编号"));
            WriteXmlData(logw, "BiaoDuanName", CommonBLL.GetValue(arrName, arrValue, "标段名称"));
            WriteXmlData(logw, "UnitName", UsbKeyBLL.GetCertUnitName(keyType, handle));
            WriteXmlData(logw, "CreateData", createDate);
            //加密机器码
            WriteXmlData(logw, "MachineKey", machineKey);
            WriteXmlData(logw, "Version", "4.0");
            WriteXmlData(logw, "Ehash", strHash);
            WriteXmlData(logw, "SoftName", "obbefen");
            // CheckNo is written as an empty element.
            WriteXmlData(logw, "<CheckNo/>");
            WriteXmlData(logw, "</TBFile>");

            // Flushed and closed before validation, because ValidTbFile opens the file again for
            // reading.
            logw.Flush();
            logw.Close();

            // 生成投标文件后，解密投标文件，保证投标文件可用
            if (ValidTbFile(zipFileName, tbxmlFilePath, m_strProjectPath, strDE, handle) == false)
            {
                MessageBox.Show("验证加密后的投标文件失败，请重新生成投标文件！");
                return false;
            }

            // The plain zip is kept under the same base name with .n before the extension, e.g.
            // A.KSNTF gives A.nKSNTF; this happens only after validation succeeds.
            var outNtfPath = tbxmlFilePath.Substring(0, tbxmlFilePath.LastIndexOf("." + extName)) + ".n" + extName; //平台需要
            if (File.Exists(outNtfPath)) File.Delete(outNtfPath);
            // Copied after the old .nKSNTF is removed; then tb.zip is deleted.
            File.Copy(zipFileName, outNtfPath);

            if (File.Exists(zipFileName))
            {
                File.Delete(zipFileName);
            }

            return true;
        }

        /// <summary>
        /// 写投标文件内容
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="strData"></param>
        private void WriteXmlData(StreamWriter fs, string strData)
        {
            // Writes text verbatim; used for the declaration and the root tags.
            fs.Write(strData);
        }

        /// <summary>
        /// 投标文件写数据
        /// </summary>
        /// <param name="fs"></param>
        /// <param name="strKey"></param>
        /// <param name="strValue"></param>
        private void WriteXmlData(StreamWriter fs, string strKey, string strValue)
        {
            // Writes <key>value</key> without escaping; the file is parsed again in ValidTbFile,
            // so values must already be valid element text.
            string strData = string.Format("<{0}>{1}</{0}>", strKey, strValue);
            fs.Write(strData);
        }

        /// <summary>
        /// Encrypts the plain zip through the key's agent and checks the result before returning.
        /// Files over 200 MB are refused; the size is in whole megabytes by integer division, so
        /// 200.9 MB still passes. Returns the CMS envelope of the agent's result string and hands
        /// that string out as strDE.
        /// </summary>
        public string RSAEncrypt(string filePath, string projectDir, long handle, out string strDE)
        {
            var fileLength = new System.IO.FileInfo(filePath).Length / (1024 * 1024);
            if (fileLength > 200)
            {
                throw new Exception("未加密投标文件不能超过200M，请检查！");
            }

            //获得投标人加密证书
            CryptoAgent tbencryptsc = UsbKeyBLL.GetEnCryptSC(handle);
            var tbEncryptCertContent = UsbKeyBLL.GetEnCryptCertContent(tbencryptsc);
            // Hash of the plain zip, passed to SymEncryptFile and compared with the decrypted
            // file's hash below.
            string DEHashHex = tbencryptsc.CalculateFileHash(filePath);
            // Encrypted output goes to projectDir with .enc appended to the zip's name; an earlier
            // copy is deleted first.
            string encryptFileName = Path.Combine(projectDir, Path.GetFileName(filePath) + ".enc");
            if (File.Exists(encryptFileName))
            {
                File.Delete(encryptFileName);
            }
            //解密投标文件
            string decryptFileName = projectDir + "\\DecryptedTB.zip";
            // The trial decryption target is cleared so the comparison below reads this run's
            // output.
            if (File.Exists(decryptFileName))
            {
                File.Delete(decryptFileName);
            }
            //间接调用接口，减少占用的内存
            var strRet = tbencryptsc.SymEncryptFile(filePath, DEHashHex, "3DES", encryptFileName, decryptFileName);
            //返回格式: 工程文件Hash | 工程文件Ehash | 加密文件Ehash | 解密文件Ehash
            string[] eHashArr = strRet.Split('|');
            // The agent returns four |-separated hashes; any other count throws.
            if (eHashArr.Length != 4)
            {
                throw new Exception("一次加密文件失败，请重新加密！");
            }
            //生成的密钥与对称密钥的散列是否相同
            var v_eq1 = tbencryptsc.CalculateDataHash(eHashArr[0]) == eHashArr[1];
            //加密前后的文件散列值是否相同
            var v_eq2 = tbencryptsc.CalculateFileHash(encryptFileName) == eHashArr[2];
            //解密前后的文件散列值是否相同
            var v_eq3 = tbencryptsc.CalculateFileHash(decryptFileName) == eHashArr[3] && DEHashHex == eHashArr[3];
            // All three checks must hold: the data hash of part 0 equals part 1, the .enc file
            // hashes to part 2, and the decrypted file hashes to part 3, which must also equal the
            // plain-zip hash.
            if (v_eq1 == false || v_eq2 == false || v_eq3 == false)
            {
                throw new Exception("加密文件Hash验证失败，请重新加密！");
            }
            // The trial decryption is deleted; the .enc file stays for WriteEstring.
            File.Delete(decryptFileName);

            strDE = strRet;
            // The whole result string is enveloped with 3DES for the encryption certificate;
            // ValidTbFile decrypts this envelope and expects exactly strDE back.
            string v_PKBase64 = tbencryptsc.EncryptMsgCMSEnvelope(strRet, "3DES");
            return v_PKBase64;
        }


        //投标客户端生成投标文件时验证生成的投标文件，与服务端解密文件的方式一样
        /// <summary>
        /// 验证投标文件是否能被解密
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="projectDir"></param>
        /// <returns></returns>
        private bool ValidTbFile(string tbzipFileName, string filePath, string projectDir, string strDE, long handle)
        {
            // 本地验证投标文件的合法性
            GC.Collect();
            //投标人加密证书
            CryptoAgent tbencryptsc = UsbKeyBLL.GetEnCryptSC(handle);
            // Checks the finished .KSNTF file: the stored encryption certificate must equal the
            // key's, the envelope must decrypt to strDE, the Cryptograph payload must decrypt to a
            // zip, and that zip must hash the same as tb.zip. Each failure shows a message and
            // returns false; temporary files are removed only on the success path.
            string strTbEcertPublicKey = XmlHelper.GetValueByXmlTextReader(filePath, "TBREncryptPublicKey");
            // The certificate text is read back from the written file, not from memory.
            if (UsbKeyBLL.GetEnCryptCertContent(tbencryptsc) != strTbEcertPublicKey)
            {
                MessageBox.Show("校验投标人加密公钥失败！");
                return false;
            }

            //解密对称密钥
            string v_PK = "";
            try
            {
                CryptoAgent tbencryptscp = UsbKeyBLL.GetEnCryptSC(handle);
                v_PK = tbencryptscp.DecryptMsgCMSEnvelope(XmlHelper.GetValueByXmlTextReader(filePath, "DigitalEnvelope"));
                // The envelope must open to the very string RSAEncrypt enveloped.
                if (v_PK != strDE)
                {
                    MessageBox.Show("校验对称密钥失败！");
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("校验对称密钥失败：" + ex.Message);
                return false;
            }
            // GenEncFile writes the payload to the .KSNTF path plus .enc, separate from
            // tb.zip.enc.
            string binStrPath = filePath + ".enc";

            //从投标文件中生成.enc文件
            GenEncFile(filePath);


            //解密投标文件
            string decryptFileName = Path.Combine(projectDir, "DecryptedTB.zip");
            //生成的解密文件
            if (File.Exists(decryptFileName))
            {
                File.Delete(decryptFileName);
            }
            bool ret = false;
            // A decryption exception is only reported; the zip check below then decides the
            // result.
            try
            {
                //返回true并不表示解密成功，解密后不一定有文件
                ret = tbencryptsc.SymDecryptFile(binStrPath, "3DES", strDE, decryptFileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("解密投标文件失败：" + ex.Message);
            }

            // IsZip rejects a missing or non-zip output.
            if (CommonBLL.IsZip(decryptFileName) == false)
            {
                MessageBox.Show("校验解密后的投标文件格式失败！");
                return false;
            }
            // Round trip: the decrypted zip must hash the same as the original tb.zip.
            if (tbencryptsc.CalculateFileHash(tbzipFileName) !=
                tbencryptsc.CalculateFileHash(decryptFileName))
            {
                MessageBox.Show("校验解密后的投标文件Hash值失败！");
                return false;
            }

            if (File.Exists(binStrPath))
            {
                File.Delete(binStrPath);
            }
            if (File.Exists(decryptFileName))
            {
                File.Delete(decryptFileName);
            }
            System.GC.Collect();
            // The zip and hash checks have already passed; the agent's own result still decides
            // the return value.
            return ret;
        }

        /// <summary>
        /// 生成enc文件
        /// </summary>
        /// <param name="xmlPath"></param>
        private void GenEncFile(string xmlPath)
        {
            // Copies the Cryptograph element, a direct child of the root, into xmlPath plus .enc
            // by decoding its base64 text in 20 MB blocks, so the payload is never held as one
            // string. On a read error the message is shown and a partial file may remain.
            string encFileName = xmlPath + ".enc";
            if (File.Exists(encFileName))
            {
                File.Delete(encFileName);
            }

            // FileMode.CreateNew fails if the file exists, hence the delete above.
            FileStream fs = new FileStream(encFileName, FileMode.CreateNew);
            XmlTextReader xtr = null;
            try
            {
                GC.Collect();
                int bufferSize = 20971520;//20971520 = 20*1024*1024(20MB)
                xtr = new XmlTextReader(xmlPath);
                while ((xtr.Read()))
                {
                    // Depth 1 means a direct child of the TBFile root.
                    if (xtr.Depth == 1 && xtr.NodeType == XmlNodeType.Element && xtr.Name == "Cryptograph")
                    {
                        byte[] buf = new byte[bufferSize];
                        int len = 0;
                        // ReadBase64 returns 0 at the end of the element's content; the name test
                        // stops once the reader has moved past the element.
                        while ((len = xtr.ReadBase64(buf, 0, bufferSize)) > 0)
                        {
                            fs.Write(buf, 0, len);
                            if (xtr.Name != "Cryptograph") break;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("获取投标文件Cryptograph出错：" + ex.Message);
                fs.Close();
                return;
            }
            finally
            {
                if (xtr != null) xtr.Close();
                GC.Collect();
            }
            fs.Flush();
            fs.Close();
        }

        /// <summary>
        /// 将项目文件夹中的xml文件压缩
        /// </summary>
        /// <param name="m_strProjectPath">项目文件夹</param>
        /// <param name="strRootDir">根目录</param>
        /// <param name="strZipPath">压缩包存放位置</param>
        public bool zipTBFile(string m_strProjectPath, string strRootDir, string strZipPath)
        {
            //先删除以前的zip文件
            if (File.Exists(strZipPath))
            {
                File.Delete(strZipPath);
            }
            // After removing any earlier zip, packs TB.xml plus every file from BiaoShu and
            // JingJiBiao under the project temp folder. Always returns true once zipFile returns.
            ArrayList fileList = new ArrayList();

            fileList.Add(m_strProjectPath + "\\TB.xml");
            string[] pmxmls = CommonBLL.GetFiles(m_strProjectPath + "\\BiaoShu");
            fileList.AddRange(pmxmls);
            string[] zbggmsxmls = CommonBLL.GetFiles(m_strProjectPath + "\\JingJiBiao");
            fileList.AddRange(zbggmsxmls);
            // The project temp folder is passed to zipFile along with the list.
            CommonBLL.zipFile(fileList, m_strProjectPath, strZipPath);
            return true;
        }

        #endregion

        #region 示范文本生成投标文件

        public ProjectModel InitProjectModel()
        {
            // Fresh model with an upper-case GUID and the current time; paths are set later by
            // UpdateProjectModel.
            ProjectModel model = new ProjectModel()
            {
                strGuid = Guid.NewGuid().ToString().ToUpper(),
                CreateTime = DateTime.Now
            };
            return model;
        }

        public void UpdateProjectModel(ProjectModel model, string projectPath)
        {
            // Derives every path from the project file: D:\p\A.ext gives name A, folder D:\p, temp
            // folder D:\p\Aydtbtmp~ with project.xml inside, then makes sure the temp folder
            // exists.
            model.ProjectPath = projectPath;
            model.ProjectName = Path.GetFileNameWithoutExtension(projectPath);
            model.ProjectDir = Path.GetDirectoryName(projectPath);
            model.TempDir = Path.Combine(model.ProjectDir, model.ProjectName + "ydtbtmp~");
            model.ProjectXmlPath = Path.Combine(model.TempDir, "project.xml");

            CreateTBtempDir(model);
        }

        public XmlDocument DeserializeTBSelectedRow(string json)
        {
            // Null or empty JSON becomes [], so callers always get a document;
            // {"root":{"Rows":[...]}} yields one Rows element per array item, and an empty array a
            // root with no Rows.
            if (string.IsNullOrEmpty(json)) json = "[]";
            json = "{\"root\":{\"Rows\":" + json + "}}";
            XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(json);
            return xmldoc;
        }

        /// <summary>
        /// 获取招标文件信息（包括xml文件、监理大纲纲要的内容等）
        /// </summary>
        /// <param name="strZbFilePath"></param>
        /// <param name="nameArr"></param>
        /// <param name="valueArr"></param>
        /// <returns></returns>
        public bool loadZBFile(string tempDir, string strZbFilePath, ref ArrayList nameArr, ref ArrayList valueArr, ref ArrayList jldgCTLGArr)
        {
            // Loads a tender file: copies it into TempDir\ZBFile, checks required header elements,
            // adds guid, encryption key, section number and name to the lists, then decodes the
            // embedded base64 zip, unpacks it and hands PBZB.xml to AddZBExValue. A missing header
            // returns false before any pair is added; an unzip failure returns false after the
            // first four pairs were added.
            string unzipTempDir = tempDir + "\\ZBFile";
            if (!Directory.Exists(unzipTempDir)) { Directory.CreateDirectory(unzipTempDir); }
            string tempZBFile = unzipTempDir + "\\" + Path.GetFileName(strZbFilePath);
            if (File.Exists(tempZBFile)) File.Delete(tempZBFile);
            // Works on a copy; ValidateCustomPage later reads the *.KSNZF file from this same
            // folder.
            File.Copy(strZbFilePath, tempZBFile);
            //读取PBZB.xml文件
            XmlDocument xmldoc1 = new XmlDocument();
            xmldoc1.Load(tempZBFile);
            XmlNode root = xmldoc1.DocumentElement;

            //获取招标文件Guid
            string zbGuid = GetSingleNodeText(root, "ZBGuid");
            // Each required element must be present and non-empty; the first missing one returns
            // false.
            if (zbGuid == "") return false;

            //- 获取文件中的CA编号
            string zbca = GetSingleNodeText(root, "UserIdentifier");
            if (zbca == "") return false;

            //招标公钥
            string zbRPK = GetSingleNodeText(root, "ZBRPublicKey");
            if (zbRPK == "") return false;

            //短信内容加密公钥
            string zbREncryptPK = GetSingleNodeText(root, "ZBREncryptPublicKey");
            if (zbREncryptPK == "") return false;

            //文件数字签名
            string zbDigStri = GetSingleNodeText(root, "ZBFileDigitalSignal");
            if (zbDigStri == "") return false;

            //获取标段编号
            string tenderNo = GetSingleNodeText(root, "BiaoDuanNo");
            if (tenderNo == "") return false;

            ////获取标段名称
            string tenderName = GetSingleNodeText(root, "BiaoDuanName");
            if (tenderName == "") return false;
            //获取创建时间
            string createDate = GetSingleNodeText(root, "CreateData");
            if (string.IsNullOrEmpty(createDate)) return false;
            //创建招标文件的单位名称
            string v_UnitName = GetSingleNodeText(root, "UnitName");
            //招标xml文件版本号
            string zbVersion = GetSingleNodeText(root, "Version");

            //招标文件来源软件
            string zbSoftName = GetSingleNodeText(root, "SoftName");
            //监审系统预留
            string zbCheckNo = GetSingleNodeText(root, "CheckNo");

            // 招标人公钥 receives ZBREncryptPublicKey; this value is later written into the .KSNTF and
            // compared in ValidateCustomPage.
            nameArr.Add("招标Guid");
            valueArr.Add(zbGuid);
            nameArr.Add("招标人公钥");
            valueArr.Add(zbREncryptPK);
            nameArr.Add("标段编号");
            valueArr.Add(tenderNo);
            nameArr.Add("标段名称");
            valueArr.Add(tenderName);

            ////***************获电子签章XML文件数据*******************************

            //解密获取电子签章信息
            string v_EStampFileName = Path.Combine(unzipTempDir, "zbfile.zip");
            if (File.Exists(v_EStampFileName)) File.Delete(v_EStampFileName);
            // CreateNew after the delete, so leftovers from an earlier run are never appended to.
            FileStream fs = new FileStream(v_EStampFileName, FileMode.CreateNew);

            //分多次写入内存
            string dycontent = GetSingleNodeText(root, "ZBFileContent");
            int len = dycontent.Length;
            // Base64 is decoded in chunks of 10485760 characters; that length is a multiple of 4,
            // so each chunk decodes on its own. times is the rounded-up chunk count: 25,000,000
            // characters give 3 chunks, the last holding 4,028,480. Empty content gives 0 chunks
            // and an empty zip.
            int number = 10485760;
            int times = len / number;
            if (len % number != 0)
            {
                times += 1;
            }
            for (int i = 0; i < times; i++)
            {
                GC.Collect();
                int index = i * number;
                byte[] buf;
                if (i == times - 1)
                {
                    buf = Convert.FromBase64String(dycontent.Substring(index));
                }
                else
                {
                    buf = Convert.FromBase64String(dycontent.Substring(index, number));
                }
                fs.Write(buf, 0, buf.Length);
            }
            fs.Flush();
            fs.Close();
            // The archive is extracted into ZBFile; PBZB.xml must be among its files.
            if (CommonBLL.unZipFileBy7Z(v_EStampFileName, unzipTempDir) == false)
            {
                return false;
            }
            File.Delete(v_EStampFileName);
            XmlDocument xmldoc = new XmlDocument();
            // PBZB.xml holds the tender settings read by AddZBExValue.
            xmldoc.Load(unzipTempDir + "\\PBZB.xml");
            XmlNode v_EStampRoot = xmldoc.DocumentElement;
            AddZBExValue(tempDir, v_EStampRoot, ref nameArr, ref valueArr, ref jldgCTLGArr, zbVersion);
            GC.Collect();
            return true;
        }

        public void AddZBExValue(string tempDir, XmlNode zbRoot, ref ArrayList nameArr, ref ArrayList valueArr, ref ArrayList jldgCTLGArr, string zbxfVersion)
        {
            // Appends tender settings as name/value pairs from root attributes and from
            // BiaoShu/ZBInfo/ZBInfoMx bookmarks. Optional bookmarks fall back to defaults; the
            // root attributes JianSheDW, ZhaoBiaoDL, XiangMuMC, ProjectType and UseZBTempName must
            // exist. Technical-scoring items go into jldgCTLGArr.
            nameArr.Add("招标信封版本号");
            valueArr.Add(zbxfVersion);
            nameArr.Add("招标人名称");
            valueArr.Add(zbRoot.Attributes["JianSheDW"].Value);
            nameArr.Add("招标代理");
            valueArr.Add(zbRoot.Attributes["ZhaoBiaoDL"].Value);
            nameArr.Add("项目名称");
            valueArr.Add(zbRoot.Attributes["XiangMuMC"].Value);
            // The joint-bid flag defaults to 0 when the bookmark is absent.
            string sfLhtTb = "0";
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='是否联合体投标']") != null)
            {
                sfLhtTb = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='是否联合体投标']").Attributes["MarkValue"].Value;
            }
            nameArr.Add("是否联合体投标");
            valueArr.Add(sfLhtTb);
            nameArr.Add("单位类型");
            valueArr.Add(zbRoot.Attributes["ProjectType"].Value);

            string openTime = "";
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='开标时间']") != null)
            {
                // The T separator of the stored time is replaced by a space for display.
                openTime = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='开标时间']").Attributes["MarkValue"].Value.Replace("T", " ");
            }
            nameArr.Add("开标时间");
            valueArr.Add(openTime);

            nameArr.Add("招标文件保证金");
            // This bookmark has no fallback, so every tender must carry it.
            valueArr.Add(zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='需要缴纳的保证金']").Attributes["MarkValue"].Value);

            // No price cap is recorded as 无, which ValidateCustomPage treats as no limit.
            string maxFee = "无";
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='最高投标限价']") != null)
            {
                maxFee = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='最高投标限价']").Attributes["MarkValue"].Value;
            }
            nameArr.Add("最高投标限价");
            valueArr.Add(maxFee);

            string jldgUseHxdf = "0";
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='监理大纲是否采用横向打分']") != null)
            {
                jldgUseHxdf = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='监理大纲是否采用横向打分']").Attributes["MarkValue"].Value;
            }
            nameArr.Add("监理大纲是否采用横向打分");
            valueArr.Add(jldgUseHxdf);
            //默认为空，后续从招标公告纲要中取值
            nameArr.Add("招标监理服务期");
            valueArr.Add("");
            string tbyxq = "";
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='投标有效期']") != null)
            {
                tbyxq = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='投标有效期']").Attributes["MarkValue"].Value;
            }
            nameArr.Add("招标投标有效期");
            valueArr.Add(tbyxq);
            //投标方式
            string v_zbfs = "";
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='招标方式']") != null)
            {
                v_zbfs = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='招标方式']").Attributes["MarkValue"].Value;
            }
            nameArr.Add("招标方式");
            valueArr.Add(v_zbfs);

            string v_PFmethods = "";
            if (zbRoot.SelectSingleNode("BiaoShu/PFMethod/PBBFSet") != null)
            {
                // IsAllowZGYS of the first PBBFSet is stored as the prequalification method.
                v_PFmethods = zbRoot.SelectSingleNode("BiaoShu/PFMethod/PBBFSet").Attributes["IsAllowZGYS"].Value;
            }
            //资格审查方式
            nameArr.Add("资格审查方式");
            valueArr.Add(v_PFmethods);

            //模板类型：勘察、设计、检测
            string zbTempName = zbRoot.Attributes["UseZBTempName"].Value;
            // The raw template name is kept as well as the derived type below.
            nameArr.Add("招标文件类型");
            valueArr.Add(zbTempName);
            string strType = "未知";
            //判定技术标的类型
            string strJsbType = "未知";
            // The type follows the leading word of UseZBTempName: a name starting with 勘察 gives 勘察
            // and 勘察纲要. Names starting with none of the three give 未知, which ValidateCustomPage
            // reports as an error.
            if (zbTempName.IndexOf("设计") == 0)
            {
                strType = "设计";
                strJsbType = "设计方案";
            }
            else if (zbTempName.IndexOf("勘察") == 0)
            {
                strType = "勘察";
                strJsbType = "勘察纲要";
            }
            else if (zbTempName.IndexOf("检测") == 0)
            {
                strType = "检测";
                strJsbType = "检测纲要";
            }
            nameArr.Add("评分类型");
            valueArr.Add(strJsbType);
            nameArr.Add("模板类型");
            valueArr.Add(strType);

            //报价方式
            string strBjfs = "";
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='报价方式']") != null)
            {
                strBjfs = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='报价方式']").Attributes["MarkValue"].Value;
            }
            nameArr.Add("报价方式");
            valueArr.Add(strBjfs);

            string strFlSetting = "";
            // 费率文本 is taken only when the bookmark has no child nodes; otherwise the pre-rate text
            // stays empty.
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='费率文本']") != null && zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='费率文本']").ChildNodes.Count == 0)
            {
                strFlSetting = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='费率文本']").Attributes["MarkValue"].Value;
            }
            nameArr.Add("费率前置内容");
            valueArr.Add(strFlSetting);

            //是否零提供
            string strSfltg = "0";
            // Zero-provision is normalised to 1 or 0, accepting 1 or 是 as yes.
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='是否零提供']") != null)
            {
                if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='是否零提供']").Attributes["MarkValue"].Value == "1"
                    || zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='是否零提供']").Attributes["MarkValue"].Value == "是")
                    strSfltg = "1";
            }
            nameArr.Add("是否零提供");
            valueArr.Add(strSfltg);

            //是否评定分离
            string isPdfl = "否";
            // Evaluation/award separation is normalised to 是 or 否, accepting 是 or 1 as yes.
            if (zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='是否评定分离']") != null)
            {
                string strTmp = zbRoot.SelectSingleNode("BiaoShu/ZBInfo/ZBInfoMx[@BookMarkName='是否评定分离']").Attributes["MarkValue"].Value;
                if (strTmp == "是" || strTmp == "1")
                    isPdfl = "是";
            }
            nameArr.Add("是否评定分离");
            valueArr.Add(isPdfl);

            // 处理监理大纲相关业务
            XmlNodeList jldCtlgNodeList = zbRoot.SelectNodes("BiaoShu/PFMethod/XXPS/TechPS/TechCS");
            // Each technical scoring item yields its Xh and Psys concatenated and cleaned by
            // GetRealFileName, in document order.
            if (jldCtlgNodeList != null)
            {
                string ctlgValue;
                foreach (XmlNode node in jldCtlgNodeList)
                {
                    ctlgValue = node.Attributes["Xh"].Value + node.Attributes["Psys"].Value;
                    ctlgValue = CommonBLL.GetRealFileName(ctlgValue);
                    jldgCTLGArr.Add(ctlgValue);
                }
            }
        }

        /// <summary>
        /// 取招标文件中的基本信息，Json格式返回
        /// </summary>
        /// <param name="tempDir"></param>
        /// <returns></returns>
        public string GetZBBaseInfoJson(string tempDir)
        {
            // Reads PBZB.xml directly from tempDir; loadZBFile extracts it into TempDir\ZBFile, so
            // that folder is the one to pass. Returns a JSON array of Name/Value rows from
            // whichever of five root attributes exist plus the guarantee and price-cap bookmarks.
            string jsonFile = Path.Combine(tempDir, "PBZB.xml");
            XmlDocument xmldoc1 = new XmlDocument();
            xmldoc1.Load(jsonFile);
            XmlNode root = xmldoc1.DocumentElement;
            if (root == null) return "";

            //构建Json(DataTable)
            DataTable dt = new DataTable();
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Value", typeof(string));

            string[] arr1 = new string[] { "项目名称", "标段编号", "标段名称", "招标人名称", "招标代理" };
            string[] arr2 = new string[] { "XiangMuMC", "BiaoDuanBM", "BiaoDuanMC", "JianSheDW", "ZhaoBiaoDL" };
            for (var i = 0; i < arr2.Length; i++)
            {
                if (root.Attributes[arr2[i]] != null)
                {
                    DataRow dr = dt.NewRow();
                    dr["Name"] = arr1[i];
                    dr["Value"] = root.Attributes[arr2[i]].Value;
                    dt.Rows.Add(dr);
                }
            }

            XmlNodeList itemNodeList = root.SelectNodes("BiaoShu/ZBInfo/ZBInfoMx");
            if (itemNodeList != null && itemNodeList.Count > 0)
            {
                string[] arr3 = new string[] { "需要缴纳的保证金", "最高投标限价" };
                foreach (XmlNode node in itemNodeList)
                {
                    string key = node.Attributes["BookMarkName"].Value;
                    // Only the guarantee and price-cap bookmarks are added, in document order.
                    if (Array.IndexOf(arr3, key) >= 0)
                    {
                        DataRow dr = dt.NewRow();
                        dr["Name"] = key;
                        dr["Value"] = node.Attributes["MarkValue"].Value;
                        dt.Rows.Add(dr);
                    }
                }
            }
            // Json.NET serialises a DataTable as an array of row objects, e.g.
            // [{"Name":"项目名称","Value":"X"}].
            string jsonStr = JsonConvert.SerializeObject(dt);
            return jsonStr;
        }
        /// <summary>
        /// Turns a list of catalogue codes separated by full-width commas into names joined the
        /// same way; unknown codes are dropped. Example: 1，3，99 gives 投标函及其附录，联合体协议书.
        /// </summary>
        private string getTBFileCtlg(string strTypes)
        {
            List<string> calList = new List<string>(12);
            string[] types = strTypes.Split('，');
            foreach (string t in types)
            {
                switch (t)
                {
                    case "1":
                        calList.Add("投标函及其附录");
                        break;
                    case "2":
                        calList.Add("法定代表人身份证明");
                        break;
                    case "3":
                        calList.Add("联合体协议书");
                        break;
                    case "4":
                        calList.Add("投标保证金交纳确认函");
                        break;
                    case "5":
                        calList.Add("投标人基本情况");
                        break;
                    case "6":
                        calList.Add("监理机构及人员配备及附件");
                        break;
                    case "7":
                        calList.Add("类似业绩资料及附件");
                        break;
                    case "8":
                        calList.Add("信誉资料及附件（如需要）");
                        break;
                    case "9":
                        calList.Add("拟投入现场的设备、检测仪器");
                        break;
                    case "10":
                        calList.Add("设计方案");
                        break;
                    case "11":
                        calList.Add("授权委托书");
                        break;
                }
            }
            return string.Join("，", calList.ToArray());
        }

        /// <summary>
        /// Decodes a bit-mask of guarantee methods: the number is written in binary and read from
        /// the lowest bit, bit i adding the i-th name. Example: 33 is 100001, bits 0 and 5, giving
        /// 现金,保函. 0 gives "", and non-numeric text throws.
        /// </summary>
        private string getBzjType(string strType)
        {
            List<string> tmpArr = new List<string>(8);
            string strCheckType = Convert.ToString(Convert.ToInt32(strType), 2);
            int i = -1;
            // Each pass drops the last binary digit, so i counts bit positions from 0.
            for (; strCheckType != ""; strCheckType = strCheckType.Substring(0, strCheckType.Length - 1))
            {
                i++;
                string b = strCheckType.Substring(strCheckType.Length - 1, 1);
                if (b == "1")
                {
                    switch (i)
                    {
                        case 0:
                            tmpArr.Add("现金");
                            break;
                        case 1:
                            tmpArr.Add("银行本票");
                            break;
                        case 2:
                            tmpArr.Add("银行汇票");
                            break;
                        case 3:
                            tmpArr.Add("转帐支票");
                            break;
                        case 4:
                            tmpArr.Add("电汇");
                            break;
                        case 5:
                            tmpArr.Add("保函");
                            break;
                        case 6:
                            tmpArr.Add("其他");
                            break;
                        case 7:
                            tmpArr.Add("银行保函");
                            break;
                        case 8:
                            tmpArr.Add("保险保单");
                            break;
                        case 9:
                            tmpArr.Add("担保保函");
                            break;
                        case 10:
                            tmpArr.Add("信用承诺");
                            break;
                    }
                }
            }

            return string.Join(",", tmpArr.ToArray());
        }


        /// <summary>
        /// Loads a Q&amp;A file like loadZBFile, using DY-prefixed elements, and checks its section
        /// number against bdbh with trailing spaces ignored. A mismatch is added to errorMsg on a
        /// new line and the load stops before any pair is added. Every header element read here
        /// must exist; only CheckNo is optional.
        /// </summary>
        public bool loadDYFile(string tempDir, string strDyFilePath, ref ArrayList nameArr, ref ArrayList valueArr, ref ArrayList jldgCTLGArr, ref string errorMsg, string bdbh)
        {
            string unzipTempDir = tempDir + "\\ZBFile";
            if (!Directory.Exists(unzipTempDir)) { Directory.CreateDirectory(unzipTempDir); }
            string tempZBFile = unzipTempDir + "\\" + Path.GetFileName(strDyFilePath);
            if (File.Exists(tempZBFile)) File.Delete(tempZBFile);
            File.Copy(strDyFilePath, tempZBFile);
            //读取PBZB.xml文件
            XmlDocument xmldoc1 = new XmlDocument();
            xmldoc1.Load(tempZBFile);
            XmlNode root = xmldoc1.DocumentElement;
            //标段编号
            string strBdbh = bdbh;
            //获取招标文件Guid
            XmlNode node = root.SelectSingleNode("DYGuid");
            string zbGuid = node.InnerText;
            if (zbGuid == "") return false;

            //- 获取文件中的CA编号
            node = root.SelectSingleNode("UserIdentifier");
            string zbca = node.InnerText;
            if (zbca == "") return false;

            //招标公钥
            node = root.SelectSingleNode("ZBRPublicKey");
            string zbRPK = node.InnerText;
            if (zbRPK == "") return false;

            //短信内容加密公钥
            node = root.SelectSingleNode("ZBREncryptPublicKey");
            string zbREncryptPK = node.InnerText;
            if (zbREncryptPK == "") return false;

            //文件数字签名
            node = root.SelectSingleNode("DYFileDigitalSignal");
            string zbDigStri = node.InnerText;
            if (zbDigStri == "") return false;

            //获取标段编号
            node = root.SelectSingleNode("BiaoDuanNo");
            string tenderNo = node.InnerText;
            if (tenderNo == "") return false;

            //标段编号不一致直接提示
            if (strBdbh.TrimEnd(' ') != tenderNo.TrimEnd(' '))
            {
                // Messages accumulate, each on its own line.
                if (!string.IsNullOrEmpty(errorMsg)) errorMsg += Environment.NewLine;
                errorMsg += "该答疑文件的标段编号与招标文件中的标段编号不同！";
            }

            //获取标段名称
            node = root.SelectSingleNode("BiaoDuanName");
            string tenderName = node.InnerText;
            if (tenderName == "") return false;
            //获取创建时间
            node = root.SelectSingleNode("CreateData");
            string createDate = node.InnerText;
            if (string.IsNullOrEmpty(createDate)) return false;
            //创建招标文件的单位名称
            node = root.SelectSingleNode("UnitName");
            string v_UnitName = node.InnerText;
            //招标xml文件版本号
            node = root.SelectSingleNode("Version");
            string zbVersion = node.InnerText;

            //招标文件来源软件
            node = root.SelectSingleNode("SoftName");
            string zbSoftName = node.InnerText;
            //监审系统预留
            node = root.SelectSingleNode("CheckNo");
            string zbCheckNo = "";
            if (node != null)
            {
                zbCheckNo = node.InnerText;
            }

            // Any text in errorMsg, including text present on entry, stops the load here.
            if (!string.IsNullOrEmpty(errorMsg)) return false;

            nameArr.Add("招标Guid");
            valueArr.Add(zbGuid);
            nameArr.Add("招标人公钥");
            valueArr.Add(zbREncryptPK);
            nameArr.Add("标段编号");
            valueArr.Add(tenderNo);
            nameArr.Add("标段名称");
            valueArr.Add(tenderName);

            ////***************获电子签章XML文件数据*******************************

            //解密获取电子签章信息
            string v_EStampFileName = Path.Combine(unzipTempDir, "dyfile.zip");
            if (File.Exists(v_EStampFileName)) File.Delete(v_EStampFileName);
            FileStream fs = new FileStream(v_EStampFileName, FileMode.CreateNew);

            //分多次写入内存
            string dycontent = GetSingleNodeText(root, "DYFileContent");
            int len = dycontent.Length;
            int number = 10485760;
            int times = len / number;
            if (len % number != 0)
            {
                times += 1;
            }
            for (int i = 0; i < times; i++)
            {
                GC.Collect();
                int index = i * number;
                byte[] buf;
                if (i == times - 1)
                {
                    buf = Convert.FromBase64String(dycontent.Substring(index));
                }
                else
                {
                    buf = Convert.FromBase64String(dycontent.Substring(index, number));
                }
                fs.Write(buf, 0, buf.Length);
            }
            fs.Flush();
            fs.Close();
            if (CommonBLL.unZipFileBy7Z(v_EStampFileName, unzipTempDir) == false)
            {
                return false;
            }
            File.Delete(v_EStampFileName);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(unzipTempDir + "\\PBZB.xml");
            XmlNode v_EStampRoot = xmldoc.DocumentElement;
            AddZBExValue(tempDir, v_EStampRoot, ref nameArr, ref valueArr, ref jldgCTLGArr, zbVersion);
            GC.Collect();
            return true;
        }


        /// <summary>
        /// Same load without the section-number check; the pairs are appended to lists that may
        /// already hold the tender file's values.
        /// </summary>
        public bool loadDYFile(string tempDir, string strDyFilePath, ref ArrayList nameArr, ref ArrayList valueArr, ref ArrayList jldgCTLGArr)
        {
            string unzipTempDir = tempDir + "\\ZBFile";
            if (!Directory.Exists(unzipTempDir)) { Directory.CreateDirectory(unzipTempDir); }
            string tempZBFile = unzipTempDir + "\\" + Path.GetFileName(strDyFilePath);
            if (File.Exists(tempZBFile)) File.Delete(tempZBFile);
            File.Copy(strDyFilePath, tempZBFile);
            //读取PBZB.xml文件
            XmlDocument xmldoc1 = new XmlDocument();
            xmldoc1.Load(tempZBFile);
            XmlNode root = xmldoc1.DocumentElement;
            //标段编号
            string strBdmc = CommonBLL.GetValue(nameArr, valueArr, "标段名称");
            string strBdbh = CommonBLL.GetValue(nameArr, valueArr, "标段编号");
            //获取招标文件Guid
            XmlNode node = root.SelectSingleNode("DYGuid");
            string zbGuid = node.InnerText;
            if (zbGuid == "") return false;

            //- 获取文件中的CA编号
            node = root.SelectSingleNode("UserIdentifier");
            string zbca = node.InnerText;
            if (zbca == "") return false;

            //招标公钥
            node = root.SelectSingleNode("ZBRPublicKey");
            string zbRPK = node.InnerText;
            if (zbRPK == "") return false;

            //短信内容加密公钥
            node = root.SelectSingleNode("ZBREncryptPublicKey");
            string zbREncryptPK = node.InnerText;
            if (zbREncryptPK == "") return false;

            //文件数字签名
            node = root.SelectSingleNode("DYFileDigitalSignal");
            string zbDigStri = node.InnerText;
            if (zbDigStri == "") return false;

            //获取标段编号
            node = root.SelectSingleNode("BiaoDuanNo");
            string tenderNo = node.InnerText;
            if (tenderNo == "") return false;

            //获取标段名称
            node = root.SelectSingleNode("BiaoDuanName");
            string tenderName = node.InnerText;
            if (tenderName == "") return false;
            //获取创建时间
            node = root.SelectSingleNode("CreateData");
            string createDate = node.InnerText;
            if (string.IsNullOrEmpty(createDate)) return false;
            //创建招标文件的单位名称
            node = root.SelectSingleNode("UnitName");
            string v_UnitName = node.InnerText;
            //招标xml文件版本号
            node = root.SelectSingleNode("Version");
            string zbVersion = node.InnerText;

            //招标文件来源软件
            node = root.SelectSingleNode("SoftName");
            string zbSoftName = node.InnerText;
            //监审系统预留
            node = root.SelectSingleNode("CheckNo");
            string zbCheckNo = "";
            if (node != null)
            {
                zbCheckNo = node.InnerText;
            }

            nameArr.Add("招标Guid");
            valueArr.Add(zbGuid);
            nameArr.Add("招标人公钥");
            valueArr.Add(zbREncryptPK);
            nameArr.Add("标段编号");
            valueArr.Add(tenderNo);
            nameArr.Add("标段名称");
            valueArr.Add(tenderName);

            ////***************获电子签章XML文件数据*******************************

            //解密获取电子签章信息
            string v_EStampFileName = Path.Combine(unzipTempDir, "dyfile.zip");
            if (File.Exists(v_EStampFileName)) File.Delete(v_EStampFileName);
            FileStream fs = new FileStream(v_EStampFileName, FileMode.CreateNew);

            //分多次写入内存
            string dycontent = GetSingleNodeText(root, "DYFileContent");
            int len = dycontent.Length;
            int number = 10485760;
            int times = len / number;
            if (len % number != 0)
            {
                times += 1;
            }
            for (int i = 0; i < times; i++)
            {
                GC.Collect();
                int index = i * number;
                byte[] buf;
                if (i == times - 1)
                {
                    buf = Convert.FromBase64String(dycontent.Substring(index));
                }
                else
                {
                    buf = Convert.FromBase64String(dycontent.Substring(index, number));
                }
                fs.Write(buf, 0, buf.Length);
            }
            fs.Flush();
            fs.Close();
            if (CommonBLL.unZipFileBy7Z(v_EStampFileName, unzipTempDir) == false)
            {
                return false;
            }
            File.Delete(v_EStampFileName);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(unzipTempDir + "\\PBZB.xml");
            XmlNode v_EStampRoot = xmldoc.DocumentElement;
            AddZBExValue(tempDir, v_EStampRoot, ref nameArr, ref valueArr, ref jldgCTLGArr, zbVersion);
            return true;
        }

        /// <summary>
        /// Creates the hidden temp folder and its six working subfolders. Nothing happens when
        /// TempDir is empty, names an existing file or already exists; in the last case missing
        /// subfolders are not recreated.
        /// </summary>
        private void CreateTBtempDir(ProjectModel model)
        {
            if (string.IsNullOrEmpty(model.TempDir) || File.Exists(model.TempDir)) return;
            string tempDir = model.TempDir;
            if (Directory.Exists(tempDir)) return;
            Directory.CreateDirectory(tempDir);
            FileAttributes fa = File.GetAttributes(tempDir);
            File.SetAttributes(tempDir, FileAttributes.Hidden | fa);//隐藏

            // BiaoShu and JingJiBiao are zipped into the bid by zipTBFile, and ZBFile receives
            // tender and Q&A copies.
            string[] dirAry = new string[] { "BiaoShu", "BiaoShu1", "JingJiBiao", "ZBFile", "TBFile", "QDFile" };
            foreach (var dir in dirAry)
            {
                string subDir = Path.Combine(tempDir, dir);
                if (!Directory.Exists(subDir))
                {
                    Directory.CreateDirectory(subDir);
                }
            }
        }

        /// <summary>
        /// Clears the hidden attribute, then deletes the folder; Directory.Delete without the
        /// recursive flag needs it to be empty.
        /// </summary>
        private void DeleteTBtempDir(ProjectModel model)
        {
            if (string.IsNullOrEmpty(model.TempDir) || File.Exists(model.TempDir)) return;
            string tempDir = model.TempDir;
            if (Directory.Exists(tempDir))
            {
                File.SetAttributes(tempDir, FileAttributes.Normal);
                Directory.Delete(tempDir);
            }
        }
        #endregion

        #region 投标校验相关
        /// <summary>
        /// Runs the pre-generation checks and reports each problem by adding one entry to each of
        /// the five lists (name, page url, "1", 错误 or 警告, message), so the lists stay
        /// index-aligned. Rule failures are never thrown; the caller reads the lists. isValidPDF
        /// turns on the PDF, signature, project-lead and tender-file checks.
        /// </summary>
        public void ValidateCustomPage(ProjectModel model, ArrayList arrNameTotal, ArrayList arrValueTotal,
            ref ArrayList ArrName, ref ArrayList ArrUrl, ref ArrayList ArrError, ref ArrayList ArrType,
            ref ArrayList ArrContent, bool isValidPDF, AxPDFReader axPDF, bool isLingtigong, bool isPdfl)
        {
            string strSFTB = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "保证金缴纳方式");
            // A guarantee method must be chosen; empty or 无 is an error.
            if (strSFTB == "" || strSFTB == "无") //投标保证金
            {
                ArrName.Add("投标保证金类型");
                ArrUrl.Add("企业信息.html");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("请选择：投标保证金类型！");
            }

            string strBHType = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "保函类型");
            // A guarantee-letter type is required for the three letter methods and must be empty
            // for every other method.
            if (strSFTB == "银行保函" || strSFTB == "保险保单" || strSFTB == "担保保函")
            {
                if (strBHType == "")
                {
                    ArrName.Add("保函类型");
                    ArrUrl.Add("企业信息.html");
                    ArrError.Add("1");
                    ArrType.Add("错误");
                    ArrContent.Add("未选择保函类型！");
                }
            }
            else
            {
                if (strBHType != "")
                {
                    ArrName.Add("保函类型");
                    ArrUrl.Add("企业信息.html");
                    ArrError.Add("1");
                    ArrType.Add("错误");
                    ArrContent.Add("投标保证金类型为现金、支票、免缴时，保函类型应为空！");
                }
            }

            string strSfxycn = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "是否信用承诺");
            // 免缴 is allowed only with a credit commitment.
            if (strSfxycn == "否" && strSFTB == "免缴")
            {
                ArrName.Add("投标保证金类型");
                ArrUrl.Add("企业信息.html");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("是否信用承诺为否时：投标保证金类型不能为免缴！");
            }
            string v_Liandheti = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "投标人是否联合体");
            var templateName = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "模板类型");
            // Only the three types set by AddZBExValue pass; 未知 fails here.
            if (templateName != "勘察" && templateName != "设计" && templateName != "检测")
            {
                ArrName.Add("校验模板类型");
                ArrUrl.Add("");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("投标模板类型不正确，请联系软件客服解决！");
            }

            int iTotalDate = 0;
            string v_ServicePeriod = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "设计服务期限");
            // The service period must parse as a whole number; e.g. 90天 fails.
            if (!Int32.TryParse(v_ServicePeriod, out iTotalDate))
            {
                ArrName.Add("投标函");
                ArrUrl.Add("投标函及投标函附录.html");
                ArrError.Add("1");
                ArrType.Add("错误");
                ArrContent.Add("服务期只能是数字，请检查！");
            }

            string[] nNameAry = new string[] { "联合体协议书.pdf" };
            foreach (var v in nNameAry)
            {
                // The joint agreement is required only for joint bids; the page link carries the
                // display name.
                if (v == "联合体协议书.pdf" && v_Liandheti != "1") continue;
                string csFile = Path.Combine(model.TempDir, "BiaoShu\\" + v);
                if (!File.Exists(csFile))
                {
                    string msgType = "错误";
                    string itemName = Path.GetFileNameWithoutExtension(v);
                    if (itemName == "联合体协议书")
                    {
                        itemName = "3．联合体协议书（如有）";
                    }
                    ArrName.Add(itemName);
                    ArrUrl.Add("up.html?nodeText=" + itemName);
                    ArrError.Add("1");
                    ArrType.Add(msgType);
                    ArrContent.Add("未上传附件！");
                }
            }

            //清单与总表的价格相同 
            if (CommonBLL.GetValue(arrNameTotal, arrValueTotal, "报价方式") != "1")
            {
                // For total-price bids the price must equal the sum of JinE in the fee list within
                // 0.01; unparsable rows count as 0, and so does an unparsable price. Example:
                // price 100000 against rows 60000 and 39999.995 differs by 0.005 and passes.
                double df_bidprice = 0;
                try
                {
                    df_bidprice = Convert.ToDouble(CommonBLL.GetValue(arrNameTotal, arrValueTotal, "小写人民币"));
                }
                catch { }
                double listprice = 0;
                // Fee rows are read from 设计费用清单表 whatever the template.
                string json = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "设计费用清单表");
                if (json != "" && json != "null" && json != "[]")
                {
                    json = "{\"root\":{\"TotalRows\":" + json + "}}";
                    XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(json);
                    XmlNode root = xmldoc.DocumentElement;
                    if (root != null)
                    {
                        XmlNodeList itemNodeList = root.SelectNodes("TotalRows");

                        if (itemNodeList != null && itemNodeList.Count > 0)
                        {
                            foreach (XmlNode itemNode in itemNodeList)
                            {
                                try
                                {
                                    listprice += Convert.ToDouble(GetSingleNodeText(itemNode, "JinE"));
                                }
                                catch { }
                            }
                        }
                    }
                }

                // A difference above 0.01 in either direction is an error.
                if (Math.Abs(df_bidprice - listprice) > 0.01)
                {
                    ArrName.Add("校验投标总价");
                    ArrUrl.Add("");
                    ArrError.Add("1");
                    ArrType.Add("错误");
                    ArrContent.Add("投标函中的投标总价：【" + df_bidprice.ToString() + "】与费用清单中的合计报价：【" + listprice.ToString() + "】不同，请检查！");
                }
            }
            else
            {
                // Rate bids only need the rate to be numeric.
                double fl = 0;
                string bidfl = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "费率");
                if (!double.TryParse(bidfl, out fl))
                {
                    ArrName.Add("投标函");
                    ArrUrl.Add("投标函及投标函附录.html");
                    ArrError.Add("1");
                    ArrType.Add("错误");
                    ArrContent.Add("费率只能是数字，请检查！");
                }
            }

            if (!isLingtigong)
            {
                // Each entry is key, page and message type separated by commas; an empty value
                // gives a 不能为空 error. Zero-provision bids drop the two link checks.
                string[] itemNameAry = new string[] { "营业执照链接,投标人基本情况表,错误"
                                                    , "企业资质链接,投标人基本情况表,错误"
                                                    , "是否信用承诺,企业信息,错误" };
                foreach (var itemName in itemNameAry)
                {
                    string[] nameAry = itemName.Split(',');
                    var key = nameAry[0];
                    var url = nameAry[1] + ".html";
                    var msgType = nameAry[2];
                    var v = CommonBLL.GetValue(arrNameTotal, arrValueTotal, key);
                    if (v.Trim() == "")
                    {
                        ArrName.Add(key);
                        ArrUrl.Add(url);
                        ArrError.Add("1");
                        ArrType.Add(msgType);
                        ArrContent.Add(key + "不能为空");
                    }
                }
            }
            else
            {
                string[] itemNameAry = new string[] {"是否信用承诺,企业信息,错误" };
                foreach (var itemName in itemNameAry)
                {
                    string[] nameAry = itemName.Split(',');
                    var key = nameAry[0];
                    var url = nameAry[1] + ".html";
                    var msgType = nameAry[2];
                    var v = CommonBLL.GetValue(arrNameTotal, arrValueTotal, key);
                    if (v.Trim() == "")
                    {
                        ArrName.Add(key);
                        ArrUrl.Add(url);
                        ArrError.Add("1");
                        ArrType.Add(msgType);
                        ArrContent.Add(key + "不能为空");
                    }
                }
            }
            



            // Each entry is key and page; a table with no selected row is a warning. The
            // qualification table is skipped for zero-provision bids, and the 项目总监 page is
            // labelled 主要人员.
            string[] itemNameAry2 = new string[] { "资质等级表,企业资质"
                                                , "监理人员表,项目总监"
                                                , "近年完成的类似项目情况表,近年完成的类似项目情况"
                                                , "正在设计和新承接的项目情况表,正在设计和新承接的项目情况" };
            foreach (var itemName in itemNameAry2)
            {
                string[] nameAry = itemName.Split(',');
                var key = nameAry[0];
                var url = nameAry[1];
                var v = CommonBLL.GetValue(arrNameTotal, arrValueTotal, key);
                if (isLingtigong && key == "资质等级表")
                {
                    continue;
                }
                if (!IsJsonSelected(v))
                {
                    var name = url;
                    if (url == "项目总监") { name = "主要人员"; }
                    ArrName.Add(name);
                    ArrUrl.Add(url + ".html");
                    ArrError.Add("1");
                    ArrType.Add("警告");
                    ArrContent.Add("未选择诚信库数据！");
                }
            }
            // Zero-provision bids must select an electronic licence and an electronic
            // qualification.
            if (isLingtigong)
            {
                string v = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "电子营业执照表");
                if (!IsJsonSelected(v))
                {
                    ArrName.Add("营业执照");
                    ArrUrl.Add("电子营业执照.html");
                    ArrError.Add("1");
                    ArrType.Add("警告");
                    ArrContent.Add("未选择电子营业执照，请检查！");
                }
                string dzqyzz = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "电子企业资质表");
                if (!IsJsonSelected(dzqyzz))
                {
                    ArrName.Add("企业资质");
                    ArrUrl.Add("电子企业资质.html");
                    ArrError.Add("1");
                    ArrType.Add("警告");
                    ArrContent.Add("未选择电子企业资质，请检查！");
                }
                else
                {
                    var dataStr = YDWord.GetDzQyzzContentsToTBXml(dzqyzz);
                    if (dataStr == "")
                    {
                        ArrName.Add("企业资质");
                        ArrUrl.Add("电子企业资质.html");
                        ArrError.Add("1");
                        ArrType.Add("错误");
                        ArrContent.Add("未选择本次投标所用的电子企业资质，请检查！");
                    }
                    else
                    {

                        // The qualification text is split on ';' and every empty segment is an
                        // error: a;;b has one, and a trailing ';' also gives one.
                        string[] dataAry2 = dataStr.Split(';');
                        foreach (var data2 in dataAry2)
                        {
                            if (data2 == "")
                            {
                                ArrName.Add("企业资质");
                                ArrUrl.Add("电子企业资质.html");
                                ArrError.Add("1");
                                ArrType.Add("错误");
                                ArrContent.Add("本次投标所用的电子企业资质中有未选择的项，请检查！");
                            }
                        }
                    }
                }
            }


            // Every selected person must have at least one selected certificate of each kind they
            // hold. Member tables are checked only for joint bids; an empty table passes because
            // IsJsonZizhiSelected returns true for empty JSON.
            string[] itemNameAry3 = new string[] { "监理人员表,项目总监,主要人员"
                                                , "联合体监理人员表,联合体项目总监,联合体主要人员"
                                                , "联合体监理人员表2,联合体项目总监2,联合体主要人员"
                                                , "联合体监理人员表3,联合体项目总监3,联合体主要人员"
                                                , "联合体监理人员表4,联合体项目总监4,联合体主要人员"
                                                , "联合体监理人员表5,联合体项目总监5,联合体主要人员" };
            foreach (var itemName in itemNameAry3)
            {
                string[] nameAry = itemName.Split(',');
                var key = nameAry[0];
                var url = nameAry[1];
                var msgType = nameAry[2];

                // Keys starting with 联合体监理人员表 belong to joint members.
                if (v_Liandheti != "1" && key.IndexOf("联合体监理人员表") == 0)
                {
                    continue;
                }
                var v = CommonBLL.GetValue(arrNameTotal, arrValueTotal, key);
                if (!IsJsonZizhiSelected(v))
                {
                    ArrName.Add(msgType);
                    ArrUrl.Add(url + ".html");
                    ArrError.Add("1");
                    ArrType.Add("警告");
                    ArrContent.Add(msgType + "存在未选择的资质！");
                }
            }


            // Pairs compare a value with its counterpart: the price cap with the price, the bid
            // name with the credit-database name. The cap check is skipped for 无 and for rate
            // bids; a price at or below the cap passes. Example: cap 500000 and price 520000 are
            // unequal and not below, giving the 不能超过 error. A name mismatch is only a warning.
            string[] nameAry2 = new string[] { "最高投标限价,小写人民币,投标函及投标函附录"
                                                , "投标人名称,诚信库投标人名称,投标人基本情况表"
                                                };
            foreach (var itemName in nameAry2)
            {
                var nameAry = itemName.Split(',');
                var key = nameAry[0];
                var oldKey = nameAry[1];
                var url = nameAry[2] + ".html";
                var v = CommonBLL.GetValue(arrNameTotal, arrValueTotal, key);
                if (key == "最高投标限价" && v == "无")
                {
                    continue;
                }
                else if (key == "最高投标限价" && CommonBLL.GetValue(arrNameTotal, arrValueTotal, "报价方式") == "1")
                {
                    continue;
                }
                else if (key == "最高投标限价" && v == "")
                {
                    // An empty cap counts as 0, so any positive price then fails.
                    v = "0";
                }
                var oldv = CommonBLL.GetValue(arrNameTotal, arrValueTotal, oldKey);
                if (oldKey == "小写人民币" && oldv != "" && v != "" && Convert.ToDouble(oldv) <= Convert.ToDouble(v))
                {
                    continue;
                }
                if (v != oldv)
                {
                    string name = oldKey;
                    if (name == "小写人民币") name = "投标价格";
                    string msg = name;
                    //名称不一致的校验是警告信息，不影响生成xml文件
                    if (name == "诚信库投标人名称")
                    {
                        msg += "与加密锁中的名称不同，请检查！";
                    }
                    else if (name == "投标价格")
                    {
                        msg += "不能超过招标要求的最高限价，请检查！";
                    }
                    else
                    {
                        msg += "与招标文件中要求的不同，请检查！";
                    }
                    ArrName.Add(name);
                    ArrUrl.Add(url);
                    ArrError.Add("1");
                    if (name == "诚信库投标人名称")
                    {
                        ArrType.Add("警告");
                    }
                    else
                    {
                        ArrType.Add("错误");
                    }
                    ArrContent.Add(msg);
                }
            }

            strSfxycn = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "是否信用承诺");
            GC.Collect();
            XmlDataDocument xmlDoc = new XmlDataDocument();
            // Walks the project's file tree in project.xml for PDF checks. The joint agreement was
            // handled above, the extra scans and, without isPdfl, 定标材料 are skipped, and items
            // without a pdf attribute are ignored.
            xmlDoc.Load(model.ProjectXmlPath);
            XmlNodeList nodeList = xmlDoc.SelectNodes("yide/filetree/item");
            if (nodeList != null && nodeList.Count > 0)
            {
                bool is6ZGBG = false;
                foreach (XmlNode node2 in nodeList)
                {
                    if (node2.Attributes["pdf"] != null && node2.Attributes["pdf"].Value == "BiaoShu\\联合体协议书.pdf")
                    {
                        continue;
                    }
                    if (node2.Attributes["pdf"] != null && node2.Attributes["pdf"].Value == "BiaoShu1\\资格审查其他扫描件.pdf")
                    {
                        continue;
                    }
                    // Every item reaching this test needs a name attribute.
                    if (Path.GetFileNameWithoutExtension(node2.Attributes["name"].Value) == "定标材料" && isPdfl == false)
                    {
                        continue;
                    }

                    if (node2.Attributes["pdf"] == null) continue;
                    var pdfName = node2.Attributes["pdf"].Value;
                    //资格审查其他资料带三证时替换为正确的pdf
                    pdfName = CommonBLL.getKcPDF(pdfName, templateName);
                    string csFile = Path.Combine(model.TempDir, pdfName);
                    string up = "";
                    if (node2.Attributes["up"] != null)
                    {
                        up = node2.Attributes["up"].Value;
                    }

                    //投标保证金等附件未上传为警告
                    if (up == "1" && !File.Exists(csFile))
                    {

                        // A missing upload is a warning for the guarantee, litigation, fee-list
                        // and financial attachments and an error for everything else.
                        var itemName = node2.Attributes["name"].Value;
                        ArrName.Add(itemName);
                        ArrUrl.Add("up.html?nodeText=" + itemName);
                        ArrError.Add("1");
                        if (itemName == "4．投标保证金" || itemName == "（五）近年发生的诉讼及仲裁情况附件"
                            || itemName == "费用清单附件" || itemName == "（二）近年财务状况表附件")
                        {
                            ArrType.Add("警告");
                        }
                        else
                        {
                            ArrType.Add("错误");
                        }
                        ArrContent.Add("未上传附件！");
                    }
                    else
                    {
                        // Existing uploads and generated items are checked only with isValidPDF;
                        // uploads that exist fall through to the same signature checks.
                        if (!isValidPDF)
                        {
                            continue;
                        }
                        if (templateName == "设计" && node2.Attributes["name"].Value == "（八）拟投入本项目的主要勘察设备表")
                        {
                            continue;
                        }
                        // The design scheme is skipped here; technical files are handled by
                        // getTBFilesTechElement.
                        if (node2.Attributes["name"].Value == "7．设计方案")
                        {
                            continue;
                        }

                        // A missing generated PDF is an error; the first such item in group
                        // 6．资格审查资料 also adds one error for the group as a whole, guarded by
                        // is6ZGBG.
                        if (!File.Exists(csFile))
                        {
                            var itemName = node2.Attributes["name"].Value;
                            itemName = Path.GetFileNameWithoutExtension(itemName);
                            ArrName.Add(itemName);
                            ArrUrl.Add("pdf.html?nodeText=" + itemName);
                            ArrError.Add("1");
                            ArrType.Add("错误");
                            ArrContent.Add("未生成PDF文件！");
                            if (!is6ZGBG && node2.Attributes["group"] != null && node2.Attributes["group"].Value == "6．资格审查资料")
                            {
                                is6ZGBG = true;
                                ArrName.Add("资格审查资料");
                                ArrUrl.Add("");
                                ArrError.Add("1");
                                ArrType.Add("错误");
                                ArrContent.Add("未生成PDF文件！");
                            }
                        }
                        else
                        {
                            // signpdf, and signpdfcount for signed items, must be present. The
                            // credit-commitment letter needs no signature when 是否信用承诺 is 否.
                            var issignpdf = node2.Attributes["signpdf"].Value;
                            if (csFile.IndexOf("投标减免缴纳投标保证金信用承诺书.pdf") > 0 && strSfxycn == "否")
                            {
                                issignpdf = "0";
                            }
                            if (issignpdf == "1")
                            {
                                var itemName = node2.Attributes["name"].Value;
                                int signPdfCount = 0;
                                var isSignPDF = IsSignPDF(csFile, axPDF, ref signPdfCount);
                                if (!isSignPDF)
                                {
                                    itemName = Path.GetFileNameWithoutExtension(itemName);
                                    ArrName.Add(itemName);
                                    ArrUrl.Add("pdf.html?nodeText=" + itemName);
                                    ArrError.Add("1");
                                    ArrType.Add("错误");
                                    ArrContent.Add("未进行签章！");
                                }
                                else
                                {
                                    //要求的个数多于签章数量时
                                    int count = Convert.ToInt32(node2.Attributes["signpdfcount"].Value);
                                    // Fewer signatures than required is an error; a requirement of
                                    // 2 gets the 公章 and 法人章 message.
                                    if (signPdfCount < count)
                                    {
                                        if (count == 2)
                                        {
                                            itemName = Path.GetFileNameWithoutExtension(itemName);
                                            ArrName.Add(itemName);
                                            ArrUrl.Add("pdf.html?nodeText=" + itemName);
                                            ArrError.Add("1");
                                            ArrType.Add("错误");
                                            ArrContent.Add("必须包含单位公章和法人章！");
                                        }
                                        else
                                        {
                                            itemName = Path.GetFileNameWithoutExtension(itemName);
                                            ArrName.Add(itemName);
                                            ArrUrl.Add("pdf.html?nodeText=" + itemName);
                                            ArrError.Add("1");
                                            ArrType.Add("错误");
                                            ArrContent.Add("签章个数不能少于" + count + "个！");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            GC.Collect();
            if (isValidPDF)
            {
                // The stored project lead must equal the first selected person in the
                // selected-person table of the unit named in 项目经理来源.
                var prjGuid = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "项目负责人Guid");
                var prjName = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "项目负责人姓名");
                if (prjGuid == "" || prjName == "")
                {
                    ArrName.Add("校验项目负责人");
                    ArrUrl.Add("error.html?isValidPDF=True");
                    ArrError.Add("1");
                    ArrType.Add("错误");
                    ArrContent.Add("项目负责人ID或者名称为空，请联系软件客服解决！");
                }
                else
                {
                    string prjGuid1 = "";
                    string prjName1 = "";

                    var itemName = "已选中监理人员表";
                    var xmjlSource = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "项目经理来源");
                    if (v_Liandheti == "1")
                    {
                        // Non-joint bids always use the lead unit's table.
                        if (xmjlSource == "主体单位") itemName = "已选中监理人员表";
                        else if (xmjlSource == "联合体单位1") itemName = "联合体已选中监理人员表";
                        else if (xmjlSource == "联合体单位2") itemName = "联合体已选中监理人员表2";
                        else if (xmjlSource == "联合体单位3") itemName = "联合体已选中监理人员表3";
                        else if (xmjlSource == "联合体单位4") itemName = "联合体已选中监理人员表4";
                        else if (xmjlSource == "联合体单位5") itemName = "联合体已选中监理人员表5";
                    }
                    // Guid and name are compared separately; either mismatch is an error.
                    GetJsonPrjMgr(CommonBLL.GetValue(arrNameTotal, arrValueTotal, itemName), out prjGuid1, out prjName1);
                    if (prjGuid != prjGuid1 || prjName != prjName1)
                    {
                        ArrName.Add("校验项目负责人");
                        ArrUrl.Add("error.html?isValidPDF=True");
                        ArrError.Add("1");
                        ArrType.Add("错误");
                        ArrContent.Add("项目负责人ID或者名称不匹配，请检查资格审查资料中的（六）拟委任的主要人员汇总表和（七）主要人员简历表，或联系软件客服解决！");
                    }
                }

                string zbfilepath = Path.Combine(model.TempDir, "ZBFile");
                DirectoryInfo dir = new DirectoryInfo(zbfilepath);
                // Exactly one *.KSNZF file must be in TempDir\ZBFile.
                FileInfo[] fis = dir.GetFiles("*.KSNZF");
                if (fis == null || fis.Length != 1)
                {

                    ArrName.Add("校验招标文件个数");
                    ArrUrl.Add("error.html?isValidPDF=True");
                    ArrError.Add("1");
                    ArrType.Add("错误");
                    ArrContent.Add("验证招标文件个数失败，请联系软件客服解决！");
                }
                else
                {
                    string bindNo = "";
                    string bdmc = "";
                    string zbPonlayPublicKey = "";
                    string zbConfirmPonlayPublicKey = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "招标人公钥");
                    XmlDocument xmlDoc1 = new XmlDocument();
                    xmlDoc1.Load(fis[0].FullName);
                    XmlNode root = xmlDoc1.DocumentElement;
                    if (root != null)
                    {
                        //取KSNZF文件中的招标公钥
                        zbPonlayPublicKey = root.SelectSingleNode("ZBREncryptPublicKey").InnerText;
                        // These three elements must exist in the tender file.
                        bindNo = root.SelectSingleNode("BiaoDuanNo").InnerText;
                        bdmc = root.SelectSingleNode("BiaoDuanName").InnerText;
                    }
                    // When the tender file's key differs from the stored 招标人公钥, any *.KSNCF file
                    // in the same folder carrying that key also passes.
                    if (zbPonlayPublicKey != zbConfirmPonlayPublicKey)
                    {
                        //使用其他标段的KSNCF文件，允许通过
                        bool isPass = false;
                        FileInfo[] fs = dir.GetFiles("*.KSNCF");
                        if (fs != null && fs.Length > 0)
                        {
                            foreach (var v in fs)
                            {
                                GC.Collect();
                                XmlDocument xmlDoc2 = new XmlDocument();
                                xmlDoc2.Load(v.FullName);
                                XmlNode root2 = xmlDoc2.DocumentElement;
                                if (root2 != null)
                                {
                                    string tmp = root2.SelectSingleNode("ZBREncryptPublicKey").InnerText;
                                    if (tmp == zbConfirmPonlayPublicKey)
                                    {
                                        isPass = true;
                                        break;
                                    }
                                }
                                GC.Collect();
                            }
                        }
                        if (!isPass)
                        {
                            ArrName.Add("校验招标人公钥");
                            ArrUrl.Add("error.html?isValidPDF=True");
                            ArrError.Add("1");
                            ArrType.Add("错误");
                            ArrContent.Add("验证招标公钥失败，请联系软件客服解决！");
                        }
                    }
                    var bindNo1 = CommonBLL.GetValue(arrNameTotal, arrValueTotal, "标段编号");
                    // Section numbers are compared after trimming.
                    if (bindNo.Trim() != bindNo1.Trim())
                    {
                        ArrName.Add("校验招标标段编号");
                        ArrUrl.Add("error.html?isValidPDF=True");
                        ArrError.Add("1");
                        ArrType.Add("错误");
                        ArrContent.Add("验证招标标段编号失败，请联系软件客服解决！");

                    }
                }
            }

            GC.Collect();
        }




        /// <summary>
        /// True when any row has isSelect "true"; null or empty JSON is false.
        /// </summary>
        private bool IsJsonSelected(string json)
        {
            if (string.IsNullOrEmpty(json)) return false;
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xmldoc.DocumentElement;
            if (root == null) return false;
            XmlNodeList itemNodeList = root.SelectNodes("TotalRows");
            if (itemNodeList == null) return false;
            foreach (XmlNode itemNode in itemNodeList)
            {
                string isSelect = GetSingleNodeText(itemNode, "isSelect");
                if (isSelect == "true")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True unless some selected row lacks a selected certificate in a kind it holds; empty
        /// JSON and unselected rows pass.
        /// </summary>
        private bool IsJsonZizhiSelected(string json)
        {
            bool result = true;
            if (string.IsNullOrEmpty(json)) return result;
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xmldoc.DocumentElement;
            if (root == null) return result;
            XmlNodeList itemNodeList = root.SelectNodes("TotalRows");
            if (itemNodeList == null) return result;
            foreach (XmlNode itemNode in itemNodeList)
            {
                string isSelect = GetSingleNodeText(itemNode, "isSelect");
                if (isSelect != "true")
                {
                    continue;
                }

                bool isZhengShu = validateZizhiSelect(itemNode, "ZJZhiYeInFo");
                bool isGangWei = validateZizhiSelect(itemNode, "ZJGWInFoList");
                if (!isZhengShu || !isGangWei)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// True when the row has no elements of this kind, otherwise only when at least one of them
        /// is selected.
        /// </summary>
        private bool validateZizhiSelect(XmlNode parentNode, string type)
        {
            XmlNodeList zmNodeList = parentNode.SelectNodes(type);
            if (zmNodeList == null || zmNodeList.Count == 0) return true;
            bool result = false;
            foreach (XmlNode itemNode in zmNodeList)
            {
                string isSelect = GetSingleNodeText(itemNode, "isSelect");
                if (isSelect == "true")
                {
                    result = true;
                    break;
                }
            }
            return result;
        }


        /// <summary>
        /// True when the JSON array has at least one row.
        /// </summary>
        private bool IsJsonHasRows(string json)
        {
            if (string.IsNullOrEmpty(json)) return false;
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xmldoc.DocumentElement;
            if (root == null) return false;
            XmlNodeList itemNodeList = root.SelectNodes("TotalRows");
            if (itemNodeList == null || itemNodeList.Count == 0) return false;

            return true;
        }

        /// <summary>
        /// Subtracts the birth year from the current year, ignoring month and day, so someone whose
        /// birthday is still to come this year is counted one year older. Empty gives "", and
        /// unparsable text makes DateTime.Parse throw.
        /// </summary>
        private string GetAge(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            DateTime time = DateTime.Parse(value);
            var age = DateTime.Now.Year - time.Year;
            return age.ToString();
        }

        /// <summary>
        /// Maps a title code to its name; "" stays "" and any unknown code becomes 其他. Codes 150
        /// and 805 give the same name, as do 155 and 801.
        /// </summary>
        private string GetZhicheng(string value)
        {
            string text = "";
            switch (value)
            {
                case "101":
                    text = "高级工程师";
                    break;
                case "102":
                    text = "工程师";
                    break;
                case "103":
                    text = "助理工程师";
                    break;
                case "104":
                    text = "技术员";
                    break;
                case "110":
                    text = "研究员级高级工程师";
                    break;
                case "111":
                    text = "研究员级高级建筑师";
                    break;
                case "112":
                    text = "研究员级高级城市规划师";
                    break;
                case "113":
                    text = "高级城市规划师";
                    break;
                case "114":
                    text = "城市规划师";
                    break;
                case "150":
                    text = "工艺美术师";
                    break;
                case "155":
                    text = "高级工艺美术师";
                    break;
                case "201":
                    text = "高级经济师";
                    break;
                case "202":
                    text = "经济师";
                    break;
                case "203":
                    text = "助理经济师";
                    break;
                case "204":
                    text = "经济员";
                    break;
                case "301":
                    text = "总工程师";
                    break;
                case "302":
                    text = "副总工程师";
                    break;
                case "401":
                    text = "教授";
                    break;
                case "402":
                    text = "副教授";
                    break;
                case "501":
                    text = "高级建筑师";
                    break;
                case "502":
                    text = "建筑师";
                    break;
                case "601":
                    text = "高级讲师";
                    break;
                case "602":
                    text = "讲师";
                    break;
                case "700":
                    text = "审计师";
                    break;
                case "701":
                    text = "高级会计师";
                    break;
                case "702":
                    text = "会计师";
                    break;
                case "703":
                    text = "助理会计师";
                    break;
                case "801":
                    text = "高级工艺美术师";
                    break;
                case "805":
                    text = "工艺美术师";
                    break;
                case "806":
                    text = "政工师";
                    break;
                case "901":
                    text = "高级审计师";
                    break;
                case "999":
                    text = "其他";
                    break;
                case "":
                    text = "";
                    break;
                default:
                    text = "其他";
                    break;
            }
            return text;
        }


        /// <summary>
        /// PDF文件中是否有签章
        /// </summary>
        /// <param name="strPdfPath"></param>
        /// <returns></returns>
        public bool IsSignPDF(string strPdfPath, AxPDFReader axPDF, ref int signPdfCount)
        {
            // Opens the PDF in the reader control, stores its signature count in signPdfCount and
            // closes it; true when at least one signature exists. A missing file returns false and
            // leaves signPdfCount unchanged.
            if (!File.Exists(strPdfPath)) return false;
            axPDF.WebOpenLocalFile(strPdfPath);
            signPdfCount = axPDF.SignatureCount();
            bool isSignSuccess = signPdfCount > 0;
            axPDF.WebClose();
            return isSignSuccess;
        }
        #endregion

        /// <summary>
        /// Reads guid and name of the first selected row; both stay "" for empty, null or [] JSON,
        /// or when nothing is selected.
        /// </summary>
        private void GetJsonPrjMgr(string json, out string prjGuid, out string prjName)
        {
            prjGuid = prjName = "";
            if (string.IsNullOrEmpty(json) || json == "null" || json == "[]") return;
            json = "{\"root\":{\"TotalRows\":" + json + "}}";
            XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(json);
            XmlNode root = xmldoc.DocumentElement;
            if (root == null) return;
            XmlNodeList itemNodeList = root.SelectNodes("TotalRows");
            if (itemNodeList == null) return;
            foreach (XmlNode itemNode in itemNodeList)
            {
                string isSelect = GetSingleNodeText(itemNode, "isSelect");
                if (isSelect == "true")
                {
                    prjGuid = GetSingleNodeText(itemNode, "RowGuid");
                    prjName = GetSingleNodeText(itemNode, "ZJName");
                    break;
                }
            }
        }

        /// <summary>
        /// 根据资质证书来源中的值获取证书类型
        /// 资质证书来源	 甲级	 乙级	 丙级	 工程钻探	 凿井
        /// 工程勘察  证书类型  工程勘察  工程勘察  工程勘察 工程勘察综合 工程钻探	工程钻探	    工程钻探	    工程钻探	    工程钻探  工程勘察
        /// 工程设计  证书类型  工程设计  工程设计  工程设计 工程设计专业 工程设计专项	工程设计专项  工程设计专项  工程设计专项  工程设计专项 工程设计
        /// 质量检测  工程类别  质量检测  质量检测          质量检测专项  质量检测专项    质量检测专项  质量检测专项	质量检测专项  质量检测专项 其他工程 质量检测
        /// </summary>
        /// <param name="showZy"></param>
        /// <param name="zizhiType"></param>
        /// <param name="zizhiLevel"></param>
        private void setZizhiTypeAndLevel(string showZy, ref string zizhiType, ref string zizhiLevel)
        {
            // A level counts only when found after the first character (IndexOf > 0), and later
            // levels in the list overwrite earlier matches. Example: 工程勘察甲级 gives type 工程勘察 and
            // level 甲级. Without a match the ref values are left unchanged.
            string[] zizhiLevelAry = new string[] { "甲级", "乙级", "丙级", "工程钻探", "凿井" };
            foreach(var level in zizhiLevelAry)
            {
                if(showZy.IndexOf(level) > 0)
                {
                    zizhiType = showZy.Replace(level, "");
                    zizhiLevel = level;
                }
            }
        }

        /// <summary>
        /// 从诚信平台读取统一社会信用代码
        /// </summary>
        /// <param name="unitName"></param>
        /// <param name="tyshxydm"></param>
        /// <returns></returns>
        public string GetUnitScc(string unitName, string tyshxydm, string oldValueJson)
        {
            // Queries the electronic business-licence service by credit code and unit name and
            // returns its data rows as a JSON array, each with isSelect restored from oldValueJson
            // by ROWGUID and an empty isHide. A flag of -1 shows the service message and returns
            // ""; no data rows also give "".
            XmlNodeList oldValueNodeList = null;
            if (oldValueJson != "null" && oldValueJson != "" && oldValueJson != "[]")
            {
                string oldJson = "{\"root\":{\"TotalRows\":" + oldValueJson + "}}";
                XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(oldJson);
                XmlNode oldJsonRoot = xmldoc.DocumentElement;
                oldValueNodeList = oldJsonRoot.SelectNodes("TotalRows");
            }

            var bsmyx = "YOUR_API_KEY";

            // The service base address comes from application settings.
            string apiUrl = ZBTools.Properties.Settings.Default.ApiBaseUrl + "/api/v2/business";
            // Parameters are joined into the query string as given.
            String postDataStr = string.Format("uniscid={0}&entname={1}&zhizhao_guid=123456&apikey={2}", tyshxydm, unitName, bsmyx);
            string urlstr = HttpGet(apiUrl, postDataStr);

            // Wrapping the reply as {"root":...} lets Json.NET build one document even when data
            // is an array; the reply must contain a flag element.
            urlstr = "{\"root\":" + urlstr + "}";
            XmlDocument xmlDoc1 = JsonConvert.DeserializeXmlNode(urlstr);
            XmlNode root = xmlDoc1.DocumentElement;
            if (root == null) return "";
            var flag = root.SelectSingleNode("flag").InnerText;

            if (flag == "-1")
            {
                MessageBox.Show("调用获取电子营业执照接口失败：【" + root.SelectSingleNode("message").InnerText + "】");
                return "";
            }
            else
            {
                urlstr = "";
                var itemNodeList = root.SelectNodes("data");
                if (itemNodeList != null && itemNodeList.Count > 0)
                {
                    string itemName = "UsccItem";
                    var jsonList = new List<string>();
                    foreach (XmlNode node in itemNodeList)
                    {
                        // Empty data elements are skipped.
                        if (node.OuterXml == "<data />") continue;
                        var oldJsonType = new List<string>();
                        var oldJsonValue = new List<string>();
                        // Credit-code items match old selections by ROWGUID.
                        var isSel = GetIsSelect(itemName, node, oldValueNodeList, ref oldJsonType, ref oldJsonValue, out _) ? "true" : "";

                        string newNodeJson = JsonConvert.SerializeXmlNode(node);
                        if (newNodeJson.Length > itemName.Length + 6)
                        {
                            // Strips the {"data": wrapper and the last two characters, reopening
                            // the object for isSelect and isHide.
                            newNodeJson = newNodeJson.Replace("{\"data\":", "");
                            newNodeJson = newNodeJson.Substring(0, newNodeJson.Length - 2);
                        }
                        newNodeJson = newNodeJson + ",\"isSelect\":\"" + isSel + "\",\"isHide\":\"\"}";

                        jsonList.Add(newNodeJson);
                    }

                    urlstr = "[" + string.Join(",", jsonList.ToArray()) + "]";
                }
                return urlstr;
            }
        }


        /// <summary>
        /// 记录获取标段信息
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="bdbh"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool UpdateRecordSel(string guid, string bdbh, string tableName)
        {
            // Tells the registration service that the section's record was fetched; true only when
            // the reply's code is 200103. Any other code shows the service message.
            var bsmyx = "YOUR_API_KEY";

            string apiUrl = string.Format(ZBTools.Properties.Settings.Default.ApiBaseUrl + "/projectregservice/receive_record/v2/update?info_guid={0}&apikey={1}", guid, bsmyx);
            String postDataStr = "bid_section_code=" + bdbh + "&isflag=1";
            // PostUrl returns the exception text on failure, which is then wrapped and parsed like
            // a normal reply.
            string urlstr = PostUrl(apiUrl, postDataStr);

            urlstr = "{\"root\":" + urlstr + "}";
            XmlDocument xmlDoc1 = JsonConvert.DeserializeXmlNode(urlstr);
            XmlNode root = xmlDoc1.DocumentElement;
            if (root == null) return false;

            var isPass = true;
            // The reply must contain code; message is read only on failure.
            var code = root.SelectSingleNode("code").InnerText;
            //正常返回："code":"200103","message":"正常返回：receive_record 记录更新成功"
            if (code != "200103")
            {
                MessageBox.Show("调用更新" + tableName + "记录接口失败：【" + root.SelectSingleNode("message").InnerText + "】");
                isPass = false;
            }
            return isPass;
        }


        /// <summary>
        /// 从诚信平台读取企业资质
        /// </summary>
        /// <param name="tyshxydm"></param>
        /// <returns></returns>
        public string GetUnitQyzz(string tyshxydm, string oldValueJson)
        {
            // Queries electronic qualifications by credit code and returns them as a JSON array;
            // items without ZZLB are skipped and isSelect is restored by ZZZSH. Each ZZMC/MC name
            // gets an empty isSelect attribute, so it serialises as an object with @isSelect and
            // #text rather than a plain string.
            XmlNodeList oldValueNodeList = null;
            if (oldValueJson != "null" && oldValueJson != "" && oldValueJson != "[]")
            {
                string oldJson = "{\"root\":{\"TotalRows\":" + oldValueJson + "}}";
                XmlDocument xmldoc = JsonConvert.DeserializeXmlNode(oldJson);
                XmlNode oldJsonRoot = xmldoc.DocumentElement;
                oldValueNodeList = oldJsonRoot.SelectNodes("TotalRows");
            }

            var bsmyx = "YOUR_API_KEY";
            string apiUrl = ZBTools.Properties.Settings.Default.ApiBaseUrl + "/api/v2/qualient";
            String postDataStr = string.Format("uniscid={0}&apikey={1}", tyshxydm, bsmyx);
            string urlstr = HttpGet(apiUrl, postDataStr);

            urlstr = "{\"root\":" + urlstr + "}";
            XmlDocument xmlDoc1 = JsonConvert.DeserializeXmlNode(urlstr);
            XmlNode root = xmlDoc1.DocumentElement;
            if (root == null) return "";
            var flag = root.SelectSingleNode("flag").InnerText;

            if (flag == "-1")
            {
                MessageBox.Show("调用获取电子企业资质接口失败：【" + root.SelectSingleNode("message").InnerText + "】");
                return "";
            }
            else
            {
                urlstr = "";
                var itemNodeList = root.SelectNodes("data");
                if (itemNodeList != null && itemNodeList.Count > 0)
                {
                    string itemName = "dzQyzzItem";
                    var jsonList = new List<string>();
                    foreach (XmlNode node in itemNodeList)
                    {
                        if (node.OuterXml == "<data />") continue;

                        // Only items with a category element are returned.
                        var cateNode = node.SelectSingleNode("ZZLB");
                        if(cateNode == null)
                        {
                            continue;
                        }
                        var oldJsonType = new List<string>();
                        var oldJsonValue = new List<string>();
                        var isSel = GetIsSelect(itemName, node, oldValueNodeList, ref oldJsonType, ref oldJsonValue, out _) ? "true" : "";

                        var cateNodes = node.SelectNodes("ZZMC");
                        if (cateNodes != null && cateNodes.Count > 0)
                        {
                            for (var i = 0; i < cateNodes.Count; i++)
                            {
                                var nameNode = cateNodes[i].SelectSingleNode("MC");
                                if (nameNode != null)
                                {
                                    // The attribute is created without a value, so every name
                                    // starts unselected.
                                    var attr1 = nameNode.OwnerDocument.CreateAttribute("isSelect");
                                    nameNode.Attributes.Append(attr1);
                                }
                            }
                        }

                        string newNodeJson = JsonConvert.SerializeXmlNode(node);
                        if (newNodeJson.Length > itemName.Length + 6)
                        {
                            newNodeJson = newNodeJson.Replace("{\"data\":", "");
                            newNodeJson = newNodeJson.Substring(0, newNodeJson.Length - 2);
                        }
                        newNodeJson = newNodeJson + ",\"isSelect\":\"" + isSel + "\",\"isHide\":\"\"}";
                        jsonList.Add(newNodeJson);
                    }

                    urlstr = "[" + string.Join(",", jsonList.ToArray()) + "]";
                }

                return urlstr;
            }
        }

        private string HttpGet(string Url, string postDataStr)
        {
                // GET with the parameters after '?' when present; the body is read as UTF-8.
                // Request errors propagate as WebException.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url + (postDataStr == "" ? "" : "?") + postDataStr);
                request.Method = "GET";
                request.ContentType = "application/json;charset=UTF-8";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream myResponseStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream, Encoding.UTF8);
                string retString = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                myResponseStream.Close();

                return retString;
        }

        /// <summary>
        /// Form POST of param; returns "" when the request stream cannot be opened or the response
        /// raises WebException, otherwise the body.
        /// </summary>
        private string HttpPostWebService(string url, string param)
        {
            byte[] data = null;
            Stream stream = null;
            HttpWebRequest hwReq = null;
            HttpWebResponse hwRep = null;

            data = Encoding.UTF8.GetBytes(param);
            hwReq = (HttpWebRequest)WebRequest.Create(url);
            hwReq.Accept = "application/json";
            hwReq.Method = "POST";
            hwReq.ContentType = "application/x-www-form-urlencoded";
            hwReq.ContentLength = data.Length;
            // Sends the current Windows credentials with the request.
            hwReq.Credentials = CredentialCache.DefaultCredentials;
            try
            {
                stream = hwReq.GetRequestStream();
            }
            catch (Exception)
            {
                return "";
            }
            stream.Write(data, 0, data.Length);
            stream.Close();

            //发送请求获取【人员信息】
            try
            {
                hwRep = (HttpWebResponse)hwReq.GetResponse();
            }
            catch (WebException)
            {
                return "";
            }

            using (StreamReader sr = new StreamReader(hwRep.GetResponseStream()))
            {
                String respText = sr.ReadToEnd();
                return respText;

            }
        }


        /// <summary>
        /// Form POST returning the body, or the exception message on any failure, so callers tell a
        /// reply from an error only by parsing it.
        /// </summary>
        protected string PostUrl(string url, string postData)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "post";
                req.ContentType = "application/x-www-form-urlencoded;charset=utf-8";
                byte[] data = Encoding.UTF8.GetBytes(postData);
                req.ContentLength = data.Length;
                Stream reqStream = req.GetRequestStream();
                reqStream.Write(data, 0, data.Length);
                reqStream.Close();
                WebResponse rsp = req.GetResponse();
                using (StreamReader reader = new StreamReader(rsp.GetResponseStream()))
                {
                    String respText = reader.ReadToEnd();
                    return respText;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }

}
