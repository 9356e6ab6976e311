/*
 * Tests TBBLL's handling of project models, the recent-project list and the two WinForms trees.
 * UpdateProjectModel derives the name and working directories from the project file path. The
 * recent list is read back as JSON after each change. BindQyInfoTree and BindTBFileTree fill a
 * TreeView and size a NavBarGroup. SetSelectNode, DisableTreeNode and RemoveTreeNode then work on
 * that same filled tree, so binding must come first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraNavBar;
using Newtonsoft.Json.Linq;
using Xunit;
using ZBTools.BLL;
using ZBTools.Model;

namespace ZBTools.Tests
{
    /// <summary>项目模型与临时目录、最近项目列表、企业信息树与投标文件树</summary>
    public class ProjectTests
    {
        [Fact]
        public void InitAndUpdateProjectModel_CreatesHiddenTempDirWithSubfolders()
        {
            var bll = new TBBLL();
            ProjectModel model = bll.InitProjectModel();
            // The GUID must already be upper case and must still parse as a Guid.
            Assert.Equal(model.strGuid.ToUpper(), model.strGuid);
            Assert.True(Guid.TryParse(model.strGuid, out _));

            string path = Path.Combine(TestEnv.NewTempDir(), "南京项目.YDTF");
            bll.UpdateProjectModel(model, path);
            Assert.Equal("南京项目", model.ProjectName);
            // The temp directory sits next to the project file and is named after the project plus
            // "ydtbtmp~".
            Assert.Equal(Path.Combine(Path.GetDirectoryName(path), "南京项目ydtbtmp~"), model.TempDir);
            Assert.Equal(Path.Combine(model.TempDir, "project.xml"), model.ProjectXmlPath);
            // The folder name is passed as the assertion message, so a failure names the missing
            // folder.
            foreach (string dir in new[] { "BiaoShu", "BiaoShu1", "JingJiBiao", "ZBFile", "TBFile", "QDFile" })
                Assert.True(Directory.Exists(Path.Combine(model.TempDir, dir)), dir);
        }

        [Fact]
        public void RecentProjectList_AddUpdateDelete()
        {
            var bll = new TBBLL();
            // Deleting the summary file gives a known empty start, and an empty list reads back as
            // "" rather than "[]".
            File.Delete(FileBLL.GetTBProjectSummaryXmlPath());
            Assert.Equal("", bll.GetTBProjectSummaryJson());

            var model = new ProjectModel { ProjectName = "项目一", ProjectPath = "/data/项目一.YDTF" };
            Assert.True(bll.AddTBProjectSummary(model));
            Assert.True(bll.AddTBProjectSummary(new ProjectModel { ProjectName = "项目二", ProjectPath = "/data/项目二.YDTF" }));
            JArray list = JArray.Parse(bll.GetTBProjectSummaryJson());
            // The project added last is listed first.
            Assert.Equal(new[] { "项目二", "项目一" }, list.Select(i => (string)i["ProjectName"]));
            Assert.Equal("/data/项目一.YDTF", (string)list[1]["ProjectPath"]);

            Assert.True(bll.UpdateTBProjectSummary(model));
            // An update only succeeds for a path already in the list.
            Assert.False(bll.UpdateTBProjectSummary(new ProjectModel { ProjectPath = "/data/没有.YDTF" }));

            string lastTime = (string)JArray.Parse(bll.GetTBProjectSummaryJson())[1]["LastTime"];
            // The delete key is the project path and its LastTime joined by a form feed. A
            // timestamp that does not match deletes nothing.
            Assert.False(bll.DeleteTBProjectSummary("/data/项目一.YDTF\f2000年01月01日00:00:00"));
            Assert.True(bll.DeleteTBProjectSummary("/data/项目一.YDTF\f" + lastTime));
            list = JArray.Parse(bll.GetTBProjectSummaryJson());
            Assert.Equal("项目二", (string)Assert.Single(list)["ProjectName"]);
        }

        [Fact]
        public void BindQyInfoTree_LeadUnitAndConsortiumMember()
        {
            TestEnv.InsertKey(true);
            var bll = new TBBLL();
            var tree = new TreeView();
            var group = new NavBarGroup();
            // In the single-unit case the tree holds the seven entries below. The group height is
            // expected to be 9 × 17.
            bll.BindQyInfoTree(tree, group, false, TestEnv.LockNo, null, null, null, null, null, "主体单位", 1, CommonBLL.KeyType.CA锁, false);
            Assert.Equal(new[] { "企业信息", "基本情况表", "企业资质", "质量管理体系证书", "主要人员", "近年完成的类似项目情况", "正在设计和新承接的项目情况" },
                tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(9 * 17, group.GroupClientHeight);

            // 插入的锁是联合体单位1的锁：只显示该成员，电子证照两项取代企业资质
            bll.BindQyInfoTree(tree, group, true, "OTHER", TestEnv.LockNo, null, null, null, null, "主体单位", 2, CommonBLL.KeyType.CA锁, true);
            // Skip(1) passes over the first top-level node, and Single asserts that exactly one
            // consortium member follows it.
            TreeNode member = Assert.Single(tree.Nodes.Cast<TreeNode>().Skip(1));
            Assert.Equal("联合体单位1", member.Text);
            // Each child node's Tag holds the HTML file for that entry, prefixed with "联合体" for a
            // consortium member.
            Assert.Equal(new[] { "联合体基本信息.html", "联合体电子营业执照.html", "联合体电子企业资质.html", "联合体质量管理体系证书.html", "联合体项目总监.html",
                "联合体近年完成的类似项目情况.html", "联合体正在设计和新承接的项目情况.html" }, member.Nodes.Cast<TreeNode>().Select(n => (string)n.Tag));
        }

        [Fact]
        public void BindTBFileTree_MarksSelectsDisablesAndRemovesNodes()
        {
            var bll = new TBBLL();
            var model = new ProjectModel { TempDir = TestEnv.NewTempDir() };
            Directory.CreateDirectory(Path.Combine(model.TempDir, "BiaoShu"));
            // A file with this name in BiaoShu is what marks the "4．投标保证金" node green.
            File.WriteAllText(Path.Combine(model.TempDir, "BiaoShu", "投标保证金.pdf"), "pdf");
            var tree = new TreeView();
            var group = new NavBarGroup();
            bll.BindTBFileTree(tree, FileBLL.GetTBXmlTemplatePath(), false, group, model, "勘察", false, false);

            List<TreeNode> top = tree.Nodes.Cast<TreeNode>().ToList();
            // With the "勘察" template the consortium agreement and "定标材料" nodes are dropped, group
            // 6 loses its item (九), and the plan node keeps a single child.
            Assert.DoesNotContain(top, n => n.Text.Contains("联合体协议书") || n.Text == "定标材料");
            Assert.Contains(top, n => n.Text == "5．勘察费用清单");
            TreeNode plan = top.Single(n => n.Text == "7．勘察纲要");
            Assert.Equal("设计方案正文", Assert.Single(plan.Nodes.Cast<TreeNode>()).Text);
            TreeNode group6 = top.Single(n => n.Text == "6．资格审查资料");
            Assert.DoesNotContain(group6.Nodes.Cast<TreeNode>(), n => n.Text.StartsWith("（九）"));
            Assert.Equal(Color.Green, top.Single(n => n.Text == "4．投标保证金").ForeColor);
            Assert.Equal(Color.FromArgb(16552279), top.Single(n => n.Text == "8．其他资料").ForeColor);
            // A node's Name holds its HTML file name.
            Assert.Equal("基本信息.html", top.Single(n => n.Text == "基本信息").Name);

            // Lookup is by HTML name and searches nested nodes, so a child of group 6 can be
            // selected.
            bll.SetSelectNode(tree, "近年完成的类似项目情况表.html");
            Assert.Equal("（三）近年完成的类似项目情况表", tree.SelectedNode.Text);
            bll.SetSelectNode(tree, "投标函及投标函附录.html");
            Assert.Equal("2．投标函及投标函附录", tree.SelectedNode.Text);

            // Listed nodes turn gray and the others are reset to black, including the node that
            // was green before.
            bll.DisableTreeNode(tree, new List<string> { "8．其他资料" }, Color.Gray);
            Assert.Equal(Color.Gray, top.Single(n => n.Text == "8．其他资料").ForeColor);
            Assert.Equal(Color.Black, top.Single(n => n.Text == "4．投标保证金").ForeColor);

            // Nodes are removed by matching their text.
            bll.RemoveTreeNode(tree, new List<string> { "授权委托书" });
            Assert.DoesNotContain(tree.Nodes.Cast<TreeNode>(), n => n.Text == "授权委托书");
        }
    }
}
