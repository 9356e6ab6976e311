/*
 * Builds small .docx templates with the Docx helpers and runs YDWord.GetTBFile with parallel name
 * and value lists. It then reads the output to check the filled {name} markers and the rows,
 * tables, links, page breaks and numbering that were generated. Most values are JSON arrays whose
 * items carry an isSelect flag, and in these tests items without "true" never show up. Each test
 * puts its template under a 模板 folder with its own file name. The last argument switches the
 * basic-info output between links and plain text.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;
using static ZBTools.Tests.Docx;

namespace ZBTools.Tests
{
    /// <summary>YDWord 生成投标文件 Word（GetTBFile）</summary>
    public class WordTests
    {
        /// <summary>
        /// Used for both names and values; entry i of the value list belongs to entry i of the name
        /// list.
        /// </summary>
        private static ArrayList Names(params string[] names) => new ArrayList(names);

        /// <summary>
        /// Three fee items with the second not selected; the selected amounts sum to 1200.5 + 300 =
        /// 1500.5.
        /// </summary>
        private const string Fees = "[{\"isSelect\":\"true\",\"Name\":\"方案设计\",\"Gongshi\":\"按面积\",\"JinE\":\"1200.5\",\"Remark\":\"\"},"
            + "{\"isSelect\":\"\",\"Name\":\"未选\",\"JinE\":\"999\"},{\"isSelect\":\"true\",\"Name\":\"施工图设计\",\"Gongshi\":\"定额\",\"JinE\":\"300\",\"Remark\":\"含审图\"}]";

        [Fact]
        public void GetTBFile_FeeListRowsTotalAndMarkers()
        {
            string dir = TestEnv.NewTempDir();
            // The table has a header row and a row starting with 合计, which ends up as the total
            // row below the generated rows.
            string src = Create(Path.Combine(dir, "模板", "设计费用清单.docx"), P("项目：{项目名称}"), P("投标人：{投标人名称}"),
                T(2, 5, (r, c) => r == 0 ? "列" + c : (c == 0 ? "合计" : "")));
            string dst = Path.Combine(dir, "设计费用清单.doc");
            var names = Names("项目名称", "投标人名称", "投标人是否联合体", "项目经理来源", "投标单位个数", "设计费用清单表");
            var values = Names("南京某项目", "南京测试设计院有限公司", "0", "主体单位", "", Fees);
            YDWord.GetTBFile(src, dst, ref names, ref values, false);

            using (var doc = Open(dst))
            {
                Body body = doc.MainDocumentPart.Document.Body;
                Assert.Contains("项目：南京某项目", Text(body));
                Assert.Contains("投标人：南京测试设计院有限公司", Text(body));
                Table table = Tables(doc).Single();
                Assert.Equal(4, table.Elements<TableRow>().Count());
                // Each fee row holds its running number, Name, Gongshi, JinE and Remark, in that
                // order.
                Assert.Equal(new[] { "1", "方案设计", "按面积", "1200.5", "" }, Enumerable.Range(0, 5).Select(c => Cell(table, 1, c)));
                Assert.Equal(new[] { "2", "施工图设计", "定额", "300", "含审图" }, Enumerable.Range(0, 5).Select(c => Cell(table, 2, c)));
                Assert.Equal("合计", Cell(table, 3, 0));
                // The total lands in column 1 of the 合计 row, not under the amount column.
                Assert.Equal("1500.5", Cell(table, 3, 1));
            }
        }

        /// <summary>
        /// One project item as JSON; each gets contract price 100 and a remark of 备注 plus its name,
        /// so its remark cell can be found.
        /// </summary>
        private static string Project(string name, string link, bool selected) =>
            "{\"isSelect\":\"" + (selected ? "true" : "") + "\",\"BiaoDuanName\":\"" + name + "\",\"hyperlink\":\"" + link + "\",\"hetongPrice\":\"100\",\"remark\":\"备注" + name + "\"}";

        [Fact]
        public void GetTBFile_ProjectTablePerSelectedItemWithPageBreaksAndLinks()
        {
            string dir = TestEnv.NewTempDir();
            string src = Create(Path.Combine(dir, "模板", "近年完成的类似项目情况表.docx"), P("近年完成的类似项目情况表"), T(11, 2, (r, c) => c == 0 ? "项" + r : ""));
            string dst = Path.Combine(dir, "out.doc");
            var names = Names("投标人是否联合体", "项目经理来源", "投标单位个数", "近年完成的类似项目情况表", "联合体近年完成的类似项目情况表");
            // A two-unit consortium. The lead unit's list has one selected and one unselected
            // project, and the member's list has one selected project.
            var values = Names("1", "主体单位", "2",
                "[" + Project("教学楼", "http://127.0.0.1/a?C3=1", true) + "," + Project("未选项目", "", false) + "]",
                "[" + Project("医院", "http://127.0.0.1/b?C3=2", true) + "]");
            // No message box may appear; CloseMessageBoxes would collect its text and close it.
            List<string> boxes = TestEnv.CloseMessageBoxes(() => YDWord.GetTBFile(src, dst, ref names, ref values, false));
            Assert.Empty(boxes);

            using (var doc = Open(dst))
            {
                List<Table> tables = Tables(doc);
                // One detail table per selected project across both lists, lead unit first.
                Assert.Equal(2, tables.Count);
                Assert.Equal(new[] { "教学楼", "医院" }, tables.Select(t => Cell(t, 0, 1)));
                // Row 10 of the eleven-row template gets the remark, and row 0 gets the project
                // name with its link.
                Assert.Equal("备注医院", Cell(tables[1], 10, 1));
                Hyperlink link = CellElement(tables[1], 0, 1).Descendants<Hyperlink>().Single();
                Assert.Equal("http://127.0.0.1/b?C3=2", LinkTarget(doc, link));
                // The two tables are separated by exactly one page break, and the template's label
                // column stays as it was.
                Assert.Single(doc.MainDocumentPart.Document.Body.Descendants<Break>().Where(b => b.Type != null && b.Type.Value == BreakValues.Page));
                Assert.Equal("项0", Cell(tables[1], 0, 0));
            }
        }

        [Fact]
        public void GetTBFile_StaffSummaryPutsChiefFirst()
        {
            string dir = TestEnv.NewTempDir();
            string src = Create(Path.Combine(dir, "模板", "拟委任的主要人员汇总表.docx"), T(3, 9, (r, c) => r < 2 ? "表头" : ""));
            string dst = Path.Combine(dir, "out.doc");
            // The second person is flagged isZongjian and has two qualifications, of which only
            // the second is selected.
            string staff = "[{\"isSelect\":\"true\",\"ZJName\":\"王五\",\"PrjRenzhi\":\"结构\",\"hyperlink\":\"http://127.0.0.1/w\",\"isZongjian\":\"\"},"
                + "{\"isSelect\":\"true\",\"ZJName\":\"李四\",\"PrjRenzhi\":\"项目负责人\",\"hyperlink\":\"http://127.0.0.1/l\",\"isZongjian\":\"true\","
                + "\"ZJZhiYeInFo\":[{\"isSelect\":\"\",\"ShowZy\":\"二级\",\"ZhengNO\":\"N2\"},{\"isSelect\":\"true\",\"ShowZy\":\"一级注册建筑师\",\"ZhengNO\":\"ZY-001\"}]}]";
            var names = Names("投标人是否联合体", "项目经理来源", "投标单位个数", "监理人员表");
            var values = Names("0", "主体单位", "1", staff);
            YDWord.GetTBFile(src, dst, ref names, ref values, false);

            using (var doc = Open(dst))
            {
                Table table = Tables(doc).Single();
                Assert.Equal(4, table.Elements<TableRow>().Count());
                // The flagged person comes first and is numbered 1, although listed second in the
                // JSON; the two header rows stay above.
                Assert.Equal(new[] { "1", "项目负责人", "李四" }, Enumerable.Range(0, 3).Select(c => Cell(table, 2, c)));
                // Columns 5 and 7 take ShowZy and ZhengNO of the selected qualification only.
                Assert.Equal("一级注册建筑师", Cell(table, 2, 5));
                Assert.Equal("ZY-001", Cell(table, 2, 7));
                Assert.Equal(new[] { "2", "结构", "王五" }, Enumerable.Range(0, 3).Select(c => Cell(table, 3, c)));
            }
        }

        [Fact]
        public void GetTBFile_AppendixPerformanceAndCreditTables()
        {
            string dir = TestEnv.NewTempDir();
            // The same two lists are passed to the three templates below.
            var names = Names("投标人是否联合体", "项目经理来源", "投标单位个数", "投标函附录表", "业绩资料表", "获奖情况表", "信誉情况表");
            var values = Names("0", "主体单位", "1",
                "[{\"TKName\":\"工期\",\"TKNO\":\"1.1\",\"TKContents\":\"90天\"},{\"TKName\":\"质量\",\"TKNO\":\"1.2\",\"TKContents\":\"合格\"}]",
                "[" + Project("教学楼", "http://127.0.0.1/yj1", true) + "," + Project("医院", "http://127.0.0.1/yj2", true) + "]",
                "[{\"isSelect\":\"true\",\"AwardGrade\":\"2\",\"AwardName\":\"省优一等奖\",\"hyperlink\":\"http://127.0.0.1/hj\",\"AwardDate\":\"2023-10-01\"}]",
                "[{\"isSelect\":\"true\",\"AwardName\":\"守信企业\",\"hyperlink\":\"http://127.0.0.1/xy\",\"AwardDate\":\"2024-01-02\"}]");

            // Four template rows; the two TKName items are appended as rows numbered 4 and 5,
            // matching their row indices, with TKName, TKNO and TKContents after the number.
            string appendix = Create(Path.Combine(dir, "模板", "投标函及投标函附录.docx"), T(4, 5, (r, c) => "表头" + r));
            YDWord.GetTBFile(appendix, Path.Combine(dir, "附录.doc"), ref names, ref values, false);
            using (var doc = Open(Path.Combine(dir, "附录.doc")))
            {
                Table table = Tables(doc).Single();
                Assert.Equal(6, table.Elements<TableRow>().Count());
                Assert.Equal(new[] { "4", "工期", "1.1", "90天" }, Enumerable.Range(0, 4).Select(c => Cell(table, 4, c)));
                Assert.Equal("5", Cell(table, 5, 0));
            }

            // A summary table with a header row, a paragraph, then a 12-row detail table that is
            // repeated once per selected project.
            string performance = Create(Path.Combine(dir, "模板", "业绩资料表.docx"), T(2, 7, (r, c) => r == 0 ? "表头" : ""), P("详表"), T(12, 2, (r, c) => c == 0 ? "项" + r : ""));
            YDWord.GetTBFile(performance, Path.Combine(dir, "业绩.doc"), ref names, ref values, false);
            using (var doc = Open(Path.Combine(dir, "业绩.doc")))
            {
                List<Table> tables = Tables(doc);
                Assert.Equal(3, tables.Count);
                // Summary rows number the projects from 1, and each name cell is linked to its
                // project's hyperlink.
                Assert.Equal(new[] { "1", "教学楼", "2", "医院" }, new[] { Cell(tables[0], 1, 0), Cell(tables[0], 1, 1), Cell(tables[0], 2, 0), Cell(tables[0], 2, 1) });
                Assert.Equal("http://127.0.0.1/yj2", LinkTarget(doc, CellElement(tables[0], 2, 1).Descendants<Hyperlink>().Single()));
                Assert.Equal(new[] { "教学楼", "医院" }, tables.Skip(1).Select(t => Cell(t, 0, 1)));
            }

            string credit = Create(Path.Combine(dir, "模板", "信誉资料表.docx"), T(2, 8, (r, c) => r == 0 ? "获奖" : ""), P("信誉"), T(2, 5, (r, c) => r == 0 ? "信誉" : ""));
            YDWord.GetTBFile(credit, Path.Combine(dir, "信誉.doc"), ref names, ref values, false);
            using (var doc = Open(Path.Combine(dir, "信誉.doc")))
            {
                List<Table> tables = Tables(doc);
                // AwardGrade 2 is shown as 省部级, and the date is rewritten as year年month月day日 with
                // leading zeros dropped; columns 3 and 4 stay empty.
                Assert.Equal(new[] { "1", "省部级", "省优一等奖", "", "", "2023年10月1日" }, Enumerable.Range(0, 6).Select(c => Cell(tables[0], 1, c)));
                Assert.Equal("http://127.0.0.1/hj", LinkTarget(doc, CellElement(tables[0], 1, 2).Descendants<Hyperlink>().Single()));
                // The credit row uses four columns: number, linked name, an empty cell and the
                // rewritten date.
                Assert.Equal(new[] { "1", "守信企业", "", "2024年1月2日" }, Enumerable.Range(0, 4).Select(c => Cell(tables[1], 1, c)));
                Assert.Equal("http://127.0.0.1/xy", LinkTarget(doc, CellElement(tables[1], 1, 1).Descendants<Hyperlink>().Single()));
            }
        }

        [Fact]
        public void GetTBFile_PerformanceTablesForThreeUnitConsortium()
        {
            string dir = TestEnv.NewTempDir();
            var names = Names("投标人是否联合体", "项目经理来源", "投标单位个数", "业绩资料表");
            // Three units in the consortium, but only the lead unit's performance list is given.
            var values = Names("1", "主体单位", "3", "[" + Project("教学楼", "http://127.0.0.1/yj1", true) + "," + Project("医院", "http://127.0.0.1/yj2", true) + "]");
            string src = Create(Path.Combine(dir, "模板", "业绩资料表.docx"), T(2, 7, (r, c) => r == 0 ? "表头" : ""), P("详表"), T(12, 2, (r, c) => c == 0 ? "项" + r : ""));
            string dst = Path.Combine(dir, "业绩.doc");
            Assert.Empty(TestEnv.CloseMessageBoxes(() => YDWord.GetTBFile(src, dst, ref names, ref values, false)));
            using (var doc = Open(dst))
            {
                List<Table> tables = Tables(doc);
                // Still one summary plus one detail table per project, with a single page break in
                // the body.
                Assert.Equal(3, tables.Count);
                Assert.Equal(new[] { "教学楼", "医院" }, tables.Skip(1).Select(t => Cell(t, 0, 1)));
                Assert.Single(doc.MainDocumentPart.Document.Body.Descendants<Break>(), b => b.Type != null && b.Type.Value == BreakValues.Page);
            }
        }

        private static IEnumerable<object> BasicInfoBlocks()
        {
            // Six blocks: the lead unit heading, then 联合体单位1 to 联合体单位5, each followed by a 16-row,
            // two-column table.
            for (int i = 0; i < 6; i++)
            {
                yield return P(i == 0 ? "主体单位" : "联合体单位" + i);
                yield return T(16, 2, (r, c) => c == 0 ? "行" + r : "");
            }
        }

        /// <summary>
        /// The first group of names describes the lead unit and the 联合体 names describe the member;
        /// BasicInfoValues gives the values in the same order.
        /// </summary>
        private static ArrayList BasicInfoNames() => Names("投标人是否联合体", "项目经理来源", "投标单位个数", "模板类型", "组织机构代码链接", "企业资质链接", "资质等级表",
            "营业执照链接", "经营范围", "投标人关联企业情况", "基本信息备注", "电子企业资质表", "电子营业执照表", "投标人统一社会信用代码",
            "联合体营业执照链接", "联合体企业资质链接", "联合体资质等级表", "联合体经营范围", "联合体投标人关联企业情况", "联合体基本信息备注",
            "联合体电子企业资质表", "联合体电子营业执照表", "联合体投标人统一社会信用代码");

        private static ArrayList BasicInfoValues() => Names("1", "主体单位", "2", "设计", "http://127.0.0.1/org", "http://127.0.0.1/zz",
            "[{\"isSelect\":\"true\",\"ShowZY\":\"工程设计建筑行业甲级\",\"ZhengshuNo\":\"A132000001\"}]",
            "http://127.0.0.1/yyzz", "工程设计", "无", "主体备注",
            "[{\"isSelect\":\"true\",\"ZZZSH\":\"A132000001\",\"ZSYXQ\":\"2028-12-31 00:00:00\",\"ZZMC\":[{\"MC\":{\"@isSelect\":\"true\",\"#text\":\"建筑行业甲级\"}},{\"MC\":\"市政乙级\"}]}]",
            "[{\"isSelect\":\"true\",\"REGIST_STATUS\":\"存续\"}]", "91320100MA1XYZ1234",
            "http://127.0.0.1/lyyzz", "http://127.0.0.1/lzz", "[{\"isSelect\":\"true\",\"ShowZY\":\"勘察乙级\",\"ZhengshuNo\":\"B1\"}]", "勘察", "有", "联合体备注",
            "[{\"isSelect\":\"true\",\"ZZZSH\":\"B1\",\"ZSYXQ\":\"2027-01-01\",\"ZZMC\":[{\"MC\":{\"@isSelect\":\"true\",\"#text\":\"勘察乙级\"}}]}]",
            "[]", "91320100LHT0000001");

        [Fact]
        public void GetTBFile_BasicInfoForLeadUnitAndMember()
        {
            string dir = TestEnv.NewTempDir();
            string src = Create(Path.Combine(dir, "模板", "投标人基本情况表.docx"), BasicInfoBlocks().Cast<DocumentFormat.OpenXml.OpenXmlElement>().ToArray());
            string dst = Path.Combine(dir, "out.doc");
            ArrayList names = BasicInfoNames(), values = BasicInfoValues();
            YDWord.GetTBFile(src, dst, ref names, ref values, false);

            using (var doc = Open(dst))
            {
                List<Table> tables = Tables(doc);
                // With 投标单位个数 2, only the lead block and the first member block remain; the other
                // four headings and tables are removed.
                Assert.Equal(2, tables.Count);
                Assert.DoesNotContain("联合体单位2", Text(doc.MainDocumentPart.Document.Body));
                // The label includes the 模板类型 value 设计 and links to the qualification URL.
                Assert.Equal("企业设计资质证书", Cell(tables[0], 6, 0));
                Assert.Equal("http://127.0.0.1/zz", LinkTarget(doc, CellElement(tables[0], 6, 0).Descendants<Hyperlink>().Single()));
                // Two spaces separate the type part from the certificate part, built from ShowZY
                // and ZhengshuNo.
                Assert.Equal("类型等级：工程设计建筑行业甲级  证书号：A132000001", Cell(tables[0], 6, 1));
                Assert.Equal("http://127.0.0.1/yyzz", LinkTarget(doc, CellElement(tables[0], 8, 0).Descendants<Hyperlink>().Single()));
                Assert.Equal("主体备注", Cell(tables[0], 15, 1));
                Assert.Equal("http://127.0.0.1/lzz", LinkTarget(doc, CellElement(tables[1], 6, 0).Descendants<Hyperlink>().Single()));
                // In the member table, row 13 holds the business scope and row 15 the remark, as
                // in the lead table.
                Assert.Equal("勘察", Cell(tables[1], 13, 1));
                Assert.Equal("联合体备注", Cell(tables[1], 15, 1));
            }

            // 零提供：电子资质与电子营业执照的文字取代链接
            names = BasicInfoNames(); values = BasicInfoValues();
            // Fresh lists are passed, so this call starts from the same inputs as the first.
            YDWord.GetTBFile(src, dst, ref names, ref values, true);
            using (var doc = Open(dst))
            {
                List<Table> tables = Tables(doc);
                // Labels become bold ★ captions instead of links.
                Assert.Equal("★企业资质", Cell(tables[0], 6, 0));
                Assert.NotNull(CellElement(tables[0], 6, 0).Descendants<Bold>().FirstOrDefault());
                // Only the selected ZZMC name is listed with its certificate number. A validity
                // that has a time part is rewritten in 年月日 form, while the member's date-only
                // value stays as written.
                Assert.Equal("建筑行业甲级（A132000001），有效期：2028年12月31日", Cell(tables[0], 6, 1));
                Assert.Equal("★营业执照", Cell(tables[0], 8, 0));
                // The license cell joins the credit code and REGIST_STATUS without a separator;
                // with an empty license list, the member shows its code alone.
                Assert.Equal("91320100MA1XYZ1234存续", Cell(tables[0], 8, 1));
                Assert.Equal("勘察乙级（B1），有效期：2027-01-01", Cell(tables[1], 6, 1));
                Assert.Equal("91320100LHT0000001", Cell(tables[1], 8, 1));
            }
        }
    }
}
