/*
 * Checks the YDWord generators for the tender file, its clarification files, the deposit file and
 * the evaluation method, plus two ZBBLL readers. Template writes a tender template and a standard
 * contract into one folder. Values supplies the matching parallel name and value lists, with the
 * contract type, defence and review flags chosen per test. Generated files are reopened and
 * checked for filled markers, rebuilt table rows, vertical merges and inserted contract content.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;
using ZBTools.BLL;
using static ZBTools.Tests.Docx;

namespace ZBTools.Tests
{
    /// <summary>YDWord 生成招标文件、答疑文件、答疑说明、保证金文件与评标办法</summary>
    public class ZBDocTests
    {
        private static ArrayList L(params string[] items) => new ArrayList(items);

        /// <summary>
        /// Three scoring criteria with the second unselected, so this group is expected to take two
        /// rows.
        /// </summary>
        private const string Criteria = "[{\"isSelect\":\"true\",\"Psys\":\"方案合理性\",\"Psbz\":\"0-10分\",\"PingFenDescription\":\"优得10分\"},"
            + "{\"isSelect\":\"\",\"Psys\":\"未选\",\"Psbz\":\"\",\"PingFenDescription\":\"\"},"
            + "{\"isSelect\":\"true\",\"Psys\":\"进度计划\",\"Psbz\":\"0-5分\",\"PingFenDescription\":\"\"}]";

        /// <summary>招标文件模板：标记、第二章补充内容表（表0）、评分标准表（表1，rows行）、合同插入位置</summary>
        private static string Template(string dir, int rows)
        {
            // The standard contract sits next to the tender template; its payment table has a 次数
            // header row and a 最后一行 row.
            Create(Path.Combine(dir, "第四章合同范本.doc"), P("合同：{项目名称}"), P("支付方式"),
                T(1, 1, (r, c) => "合同表"), T(2, 4, (r, c) => r == 0 ? "次数" : "最后一行"));
            // Scoring cells read row-column, so a removed row can be spotted by its text, such as
            // 16-1.
            return Create(Path.Combine(dir, "招标文件.docx"), P("项目名称：{项目名称}"), P("截止时间：{投标截止时间}"), P("描述：{踏勘现场描述}"), P("再述：{踏勘现场描述}"),
                T(1, 3, (r, c) => "补充表头"), T(rows, 4, (r, c) => r + "-" + c), P("[CONTRACTCONTENTREPLACE]"), P("完"));
        }

        private static void Values(out ArrayList names, out ArrayList values, string contractType, string defence, string review)
        {
            names = L("项目名称", "投标截止时间", "踏勘现场描述", "第二章需要补充的其他内容", "采用合同格式", "支付酬金其他支付",
                "是否需要负责人答辩", "资格审查方式", "评分标准监理方案评分标准", "评分标准负责人答辩评分标准",
                "评分标准投标报价高于基准价扣分标准", "评分标准投标报价低于基准价扣分标准");
            // The deadline holds both date and time, and the site-visit description holds a line
            // break. The two price deductions are 1 and 0.5 points per percent.
            values = L("南京某项目", "2025-03-05 09:07", "第一行\n第二行", "[{\"Xh\":\"1\",\"TKName\":\"付款\",\"TKContent\":\"按月\"}]", contractType,
                "[{\"PayCount\":\"第1次\",\"PayTime\":\"签约后\",\"PayScale\":\"30%\",\"PaySum\":\"3000\"},{\"PayCount\":\"第2次\",\"PayTime\":\"完成后\",\"PayScale\":\"70%\",\"PaySum\":\"7000\"}]",
                defence, review, Criteria, "[{\"Psys\":\"答辩\",\"Psbz\":\"0-5分\",\"PingFenDescription\":\"\"}]", "1", "0.5");
        }

        /// <summary>
        /// Null-conditional, so a cell without properties yields null instead of throwing.
        /// </summary>
        private static VerticalMerge VMerge(Table t, int r, int c) => CellElement(t, r, c).TableCellProperties?.VerticalMerge;

        [Fact]
        public void GetZBDocFile_FillsMarkersTablesScoringAndContract()
        {
            string dir = TestEnv.NewTempDir();
            string src = Template(Path.Combine(dir, "模板"), 17);
            string dst = Path.Combine(dir, "输出", "招标文件.doc");
            Directory.CreateDirectory(Path.GetDirectoryName(dst));
            Values(out ArrayList names, out ArrayList values, "0", "0", "0");
            Assert.Equal(dst, YDWord.GetZBDocFile(dir, src, dst, ref names, ref values));

            using (var doc = Open(dst))
            {
                string text = Text(doc.MainDocumentPart.Document.Body);
                Assert.Contains("项目名称：南京某项目", text);
                // The deadline is rewritten into 年月日时分 form without leading zeros.
                Assert.Contains("截止时间：2025年3月5日9时7分", text);
                Assert.DoesNotContain("[CONTRACTCONTENTREPLACE]", text);
                Assert.Contains("合同：南京某项目", text);
                // The contract takes the place of the [CONTRACTCONTENTREPLACE] paragraph, so it
                // comes before 完.
                Assert.True(text.IndexOf("合同：南京某项目") < text.IndexOf("完"));
                Paragraph desc = doc.MainDocumentPart.Document.Body.Elements<Paragraph>().First(p => Text(p).StartsWith("描述："));
                // The newline in the value becomes one Break inside the paragraph, and every
                // occurrence of a marker is replaced.
                Assert.Equal("描述：第一行第二行", Text(desc));
                Assert.Single(desc.Descendants<Break>());
                Assert.Contains("再述：第一行第二行", text);

                List<Table> tables = Tables(doc);
                Table plus = tables[0];
                // Row 1 of the supplement table gets a fixed note across merged cells, and row 2
                // gets the item's Xh, TKName and TKContent.
                Assert.Equal("注：本表下列内容为招标人需要补充的其它内容，不做为评标依据和评标标准使用。", Cell(plus, 1, 0));
                Assert.Equal(MergedCellValues.Continue, CellElement(plus, 1, 2).TableCellProperties.HorizontalMerge.Val.Value);
                Assert.Equal(new[] { "1", "付款", "按月" }, Enumerable.Range(0, 3).Select(c => Cell(plus, 2, c)));

                // 资格审查方式为0且无负责人答辩：删除第16行，最后一行起依次写入各评分组
                Table score = tables[1];
                List<string> col1 = score.Elements<TableRow>().Select((r, i) => Cell(score, i, 1)).ToList();
                // 17 − 1 = 16 rows remain, the first group overwrites row 15, one extra row holds
                // its second criterion, and the six other groups add one row each.
                Assert.Equal(16 + 1 + 6, col1.Count);
                Assert.Equal(new[] { "监理方案评分标准", "", "监理机构人员（总监）评分标准", "监理机构人员（其他人员）评分标准", "投标报价与评分标准",
                    "监理设施与设备评分标准", "企业业绩评分标准", "总监业绩评分标准" }, col1.Skip(15));
                Assert.DoesNotContain("16-1", col1);
                // Group numbers start at 2.2.3 and rise by one per group, written only in each
                // group's first row; column 3 joins Psbz and PingFenDescription.
                Assert.Equal("2.2.3", Cell(score, 15, 0));
                Assert.Equal("方案合理性", Cell(score, 15, 2));
                Assert.Equal("0-10分优得10分", Cell(score, 15, 3));
                Assert.Equal("进度计划", Cell(score, 16, 2));
                // Column 0 merges vertically across a group: Restart on its first row, then a
                // Val-less continuation.
                Assert.Equal(MergedCellValues.Restart, VMerge(score, 15, 0).Val.Value);
                Assert.Null(VMerge(score, 16, 0).Val);
                Assert.Equal("2.2.4", Cell(score, 17, 0));
                Assert.Contains("每高于评标基准价1%扣1分，投标报价每低于评标基准价1%扣0.5分", Cell(score, 19, 3));

                Table pay = tables.Single(t => Cell(t, 0, 0) == "次数");
                // Payment rows are inserted between the header and the last template row, one per
                // payment, with PaySum in column 3.
                Assert.Equal(new[] { "次数", "第1次", "第2次", "最后一行" }, pay.Elements<TableRow>().Select((r, i) => Cell(pay, i, 0)));
                Assert.Equal("7000", Cell(pay, 2, 3));
            }
        }

        [Fact]
        public void GetZBDocFile_WithDefenceKeepsRowAndUsesOwnContract()
        {
            string dir = TestEnv.NewTempDir();
            string src = Template(Path.Combine(dir, "模板"), 26);
            string dst = Path.Combine(dir, "招标文件.doc");
            // All flags are 1, with a 26-row scoring table.
            Values(out ArrayList names, out ArrayList values, "1", "1", "1");

            // 自拟合同未上传：提示并返回 ""
            List<string> boxes = TestEnv.CloseMessageBoxes(() => Assert.Equal("", YDWord.GetZBDocFile(dir, src, dst, ref names, ref values)));
            Assert.Contains(boxes, b => b.Contains("未上传第四章合同自拟文本"));

            // The custom contract is placed in the word folder of the first argument, while the
            // standard one came from the 模板 folder.
            Create(Path.Combine(dir, "word", "第四章合同条款及格式自拟.doc"), P("自拟合同条款"), T(1, 2, (r, c) => "自拟表" + c));
            Assert.Equal(dst, YDWord.GetZBDocFile(dir, src, dst, ref names, ref values));
            using (var doc = Open(dst))
            {
                Assert.Contains("自拟合同条款", Text(doc.MainDocumentPart.Document.Body));
                Table score = Tables(doc)[1];
                // No row is deleted here, so the scheme group starts at the last row, 25, and
                // fills rows 25 and 26; the defence group follows at 27, then the chief group.
                Assert.Equal("监理方案评分标准", Cell(score, 25, 1));
                Assert.Equal("负责人答辩评分标准", Cell(score, 27, 1));
                Assert.Equal("答辩", Cell(score, 27, 2));
                Assert.Equal("监理机构人员（总监）评分标准", Cell(score, 28, 1));
                Assert.Contains(Tables(doc), t => Cell(t, 0, 1) == "自拟表1");
            }
        }

        [Fact]
        public void GetDYDocFile_ShowsClarifiedValuesInRed()
        {
            string dir = TestEnv.NewTempDir();
            string src = Template(Path.Combine(dir, "模板"), 17);
            string dst = Path.Combine(dir, "答疑文件.doc");
            Values(out ArrayList names, out ArrayList values, "0", "0", "0");
            // Parallel clarification lists: field names, old values, new values, and the chapter
            // each belongs to.
            ArrayList dyNames = L("投标截止时间", "项目名称"), dyOld = L("", ""), dyNew = L("2025-04-01 14:30", "新项目<名>"), docNames = L("第一章", "第一章");
            Assert.Equal(dst, YDWord.GetDYDocFile(dir, src, dst, ref names, ref values, ref dyNames, ref dyOld, ref dyNew, ref docNames));

            using (var doc = Open(dst))
            {
                Body body = doc.MainDocumentPart.Document.Body;
                Assert.Contains("截止时间：2025年4月1日14时30分", Text(body));
                // Angle brackets in the new value come out as literal text.
                Assert.Contains("项目名称：新项目<名>", Text(body));
                Run red = body.Descendants<Run>().First(r => Text(r) == "2025年4月1日14时30分");
                // The clarified value is written as its own red run.
                Assert.Equal("FF0000", red.RunProperties.Color.Val.Value);
                Assert.Contains("合同：南京某项目", Text(body));
            }
        }

        [Fact]
        public void GetDYDescriptionFile_RowsAndAppendedDocument()
        {
            string dir = TestEnv.NewTempDir();
            string src = Create(Path.Combine(dir, "答疑说明模板.docx"), P("答疑说明"), T(1, 5, (r, c) => "表头" + c));
            string custom = Create(Path.Combine(dir, "自定义.docx"), P("补充的答疑内容"));
            string dst = Path.Combine(dir, "out", "答疑说明.doc");
            // A <br /> in a new value is removed from the cell text.
            ArrayList names = L("开标时间", "投标保证金"), oldV = L("2025-01-01", "1万元"), newV = L("2025-02-01<br />上午", "2万元"),
                docs = L("第二章", "第二章"), paras = L("2.1", "3.4");
            // The test does not create the out folder before this call.
            Assert.Equal(dst, YDWord.GetDYDescriptionFile(src, dst, ref names, ref oldV, ref newV, ref docs, ref paras, custom));

            using (var doc = Open(dst))
            {
                Table table = Tables(doc).Single();
                // Each change row holds a running number, the name, the chapter joined with the
                // paragraph, the old value and the new value.
                Assert.Equal(new[] { "1", "开标时间", "第二章2.1", "2025-01-01", "2025-02-01上午" }, Enumerable.Range(0, 5).Select(c => Cell(table, 1, c)));
                Assert.Equal("2万元", Cell(table, 2, 4));
                // The custom document is appended after the table.
                Assert.EndsWith("补充的答疑内容", Text(doc.MainDocumentPart.Document.Body));
            }
        }

        [Fact]
        public void GetBZJFile_ReplacesMarkersSplitOverRuns()
        {
            string dir = TestEnv.NewTempDir();
            // The first marker is split over three runs and the second sits in a table cell; both
            // must still be replaced.
            string src = Create(Path.Combine(dir, "保证金.docx"), P("致：{招标", "人名", "称}"), T(1, 1, (r, c) => "金额：{投标保证金}"));
            string dst = Path.Combine(dir, "保证金.doc");
            YDWord.GetBZJFile(src, dst, L("招标人名称", "投标保证金"), L("南京市教育局", "2万元"));
            using (var doc = Open(dst))
                Assert.Equal("致：南京市教育局金额：2万元", Text(doc.MainDocumentPart.Document.Body));

            // Word 97 格式的模板先经 LibreOffice 转换
            TestEnv.Run("soffice", "--headless -env:UserInstallation=file://" + dir + "/lo --convert-to doc --outdir \"" + Path.Combine(dir, "97") + "\" \"" + src + "\"");
            YDWord.GetBZJFile(Path.Combine(dir, "97", "保证金.doc"), dst, L("招标人名称", "投标保证金"), L("南京市教育局", "3万元"));
            using (var doc = Open(dst))
                Assert.Equal("致：南京市教育局金额：3万元", Text(doc.MainDocumentPart.Document.Body));
        }

        [Fact]
        public void GetPBMehtod_FillsTheFourDetailedReviewGroups()
        {
            string dir = TestEnv.NewTempDir();
            // A 29-row, five-column table whose columns 0 and 1 read 行r and 组r, preceded by two
            // marker paragraphs.
            string src = Create(Path.Combine(dir, "评标办法.docx"), P("{详细评审报价评分}"), P("{详细评审响应性评分}"),
                T(29, 5, (r, c) => c == 0 ? "行" + r : (c == 1 ? "组" + r : "")));
            string dst = Path.Combine(dir, "评标办法.doc");
            ArrayList names = L("详细评审业绩评分", "详细评审财务状况评分", "详细评审信誉评分", "详细评审服务评分", "详细评审报价评分", "详细评审招标文件响应评分");
            // Group lists of 2, 0, 1 and 1 items, plus two plain text values that fill the
            // markers.
            ArrayList values = L("[{\"PSYS\":\"业绩1\",\"PSBZ\":\"2分\"},{\"PSYS\":\"业绩2\",\"PSBZ\":\"3分\"}]", "[]",
                "[{\"PSYS\":\"信誉\",\"PSBZ\":\"1分\"}]", "[{\"PSYS\":\"服务\",\"PSBZ\":\"4分\"}]", "报价30分", "响应10分");
            YDWord.GetPBMehtod(src, dst, ref names, ref values);

            using (var doc = Open(dst))
            {
                Assert.StartsWith("报价30分响应10分", Text(doc.MainDocumentPart.Document.Body));
                Table table = Tables(doc).Single();
                // Four group rows are replaced by 2 + 0 + 1 + 1 = 4 item rows, so the count stays
                // 29; the empty financial group adds nothing.
                Assert.Equal(29 - 4 + 4, table.Elements<TableRow>().Count());
                // Items fill rows 24 to 27 in the order 业绩, 信誉, 服务, with PSYS in column 3 and PSBZ
                // in column 4.
                Assert.Equal(new[] { "业绩1", "业绩2", "信誉", "服务" }, Enumerable.Range(24, 4).Select(r => Cell(table, r, 3)));
                Assert.Equal("4分", Cell(table, 27, 4));
                Assert.Equal("行28", Cell(table, 28, 0));
                // The two-item 业绩 group merges column 2 over rows 24 and 25; the single 服务 row
                // restarts a merge in column 1.
                Assert.Equal(MergedCellValues.Restart, VMerge(table, 24, 2).Val.Value);
                Assert.Null(VMerge(table, 25, 2).Val);
                Assert.Equal(MergedCellValues.Restart, VMerge(table, 27, 1).Val.Value);
            }
        }

        [Fact]
        public void XXPSDetail_ReadsTheFourGroupsInOrder()
        {
            // The names list 服务 first, but the rows come out 业绩 first, each holding the group
            // label without 详细评审, then PSYS and PSBZ.
            ArrayList names = L("详细评审服务评分", "详细评审业绩评分"), values = L("[{\"PSYS\":\"服务\",\"PSBZ\":\"4分\"}]", "[{\"PSYS\":\"业绩\",\"PSBZ\":\"2分\"}]");
            var table = new ZBBLL().GetXXPSDetail(ref names, ref values);
            Assert.Equal(new[] { "业绩评分|业绩|2分", "服务评分|服务|4分" }, table.Rows.Cast<System.Data.DataRow>().Select(r => string.Join("|", r.ItemArray)));
            // An empty string yields an empty table; Criteria yields its two selected items.
            Assert.Equal(0, new ZBBLL().GetJLFASelectDataTableFromJson("").Rows.Count);
            Assert.Equal(2, new ZBBLL().GetJLFASelectDataTableFromJson(Criteria).Rows.Count);
        }
    }
}
