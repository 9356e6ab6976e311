/*
 * Builds small Word documents with the Open XML SDK for template tests and reads them back.
 * Paragraph and table builders produce body blocks, which Create writes into a new document
 * followed by a section properties element. Reading goes through an in-memory copy that must pass
 * OpenXmlValidator and keep at least one paragraph or table in every cell. The remaining helpers
 * extract joined text, tables, cells by index and hyperlink targets from that loaded copy.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;

namespace ZBTools.Tests
{
    /// <summary>测试用 Word 模板的制作与读回</summary>
    internal static class Docx
    {
        /// <summary>段落，每段文字一个 run（标记可跨越多个 run）</summary>
        public static Paragraph P(params string[] runs)
        {
            // Space = Preserve keeps leading and trailing spaces in each run, so text that is
            // split across runs joins back exactly.
            return new Paragraph(runs.Select(text => new Run(new Text(text) { Space = SpaceProcessingModeValues.Preserve })));
        }

        /// <summary>rows 行 cols 列的表格，单元格文字为 cell(行,列)</summary>
        public static Table T(int rows, int cols, System.Func<int, int, string> cell = null)
        {
            var table = new Table(new TableProperties(new TableBorders(new TopBorder { Val = BorderValues.Single }, new LeftBorder { Val = BorderValues.Single },
                new BottomBorder { Val = BorderValues.Single }, new RightBorder { Val = BorderValues.Single },
                new InsideHorizontalBorder { Val = BorderValues.Single }, new InsideVerticalBorder { Val = BorderValues.Single })));
            // Each grid column is 2000 twentieths of a point wide.
            table.AppendChild(new TableGrid(Enumerable.Range(0, cols).Select(i => new GridColumn { Width = "2000" })));
            for (int r = 0; r < rows; r++)
            {
                var row = new TableRow();
                // Every cell gets a paragraph, empty when no cell function is given, because Open
                // rejects cells that contain no block element.
                for (int c = 0; c < cols; c++) row.AppendChild(new TableCell(P(cell == null ? "" : cell(r, c))));
                table.AppendChild(row);
            }
            return table;
        }

        public static string Create(string path, params OpenXmlElement[] blocks)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = doc.AddMainDocumentPart();
                main.Document = new Document(new Body(blocks));
                main.Document.Body.AppendChild(new SectionProperties());
            }
            return path;
        }

        /// <summary>打开保存的文档：它须通过 OpenXmlValidator 校验，每个单元格都有段落或表格</summary>
        public static WordprocessingDocument Open(string path)
        {
            // Opening a read-only copy of the bytes leaves the file on disk unlocked and
            // unchanged. The caller owns the returned document.
            var doc = WordprocessingDocument.Open(new MemoryStream(File.ReadAllBytes(path)), false);
            // Each validation error is turned into its XPath plus description, so a failing
            // assertion shows which element is at fault.
            Xunit.Assert.Empty(new OpenXmlValidator().Validate(doc).Select(e => e.Path?.XPath + " " + e.Description));
            Xunit.Assert.DoesNotContain(doc.MainDocumentPart.Document.Body.Descendants<TableCell>(), c => !c.Elements<Paragraph>().Any() && !c.Elements<Table>().Any());
            return doc;
        }

        public static string Text(OpenXmlElement e)
        {
            // Concatenating every Text descendant joins text split over several runs and includes
            // text in nested tables.
            return string.Concat(e.Descendants<Text>().Select(t => t.Text));
        }

        public static List<Table> Tables(WordprocessingDocument doc)
        {
            return doc.MainDocumentPart.Document.Body.Descendants<Table>().ToList();
        }

        public static string Cell(Table table, int row, int col)
        {
            // Row and column are zero-based and count only direct children, so rows of nested
            // tables are skipped. An index out of range throws.
            return Text(table.Elements<TableRow>().ElementAt(row).Elements<TableCell>().ElementAt(col));
        }

        public static TableCell CellElement(Table table, int row, int col)
        {
            return table.Elements<TableRow>().ElementAt(row).Elements<TableCell>().ElementAt(col);
        }

        /// <summary>超链接的目标地址</summary>
        public static string LinkTarget(WordprocessingDocument doc, Hyperlink link)
        {
            // The hyperlink's relationship id is looked up among the main part's hyperlink
            // relationships; Single throws if there is no match.
            return doc.MainDocumentPart.HyperlinkRelationships.Single(r => r.Id == link.Id).Uri.ToString();
        }
    }
}
