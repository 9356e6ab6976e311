/*
 * Drives PDFHelper, TBBLL and BILLBLL against fresh files in per-test temp directories. The inputs
 * are PDFs from PdfFiles, a workbook built with Open XML and GDI+ bitmaps. Text checks go through
 * WordPdfTests.PdfText, and dialogs raised by failing calls are collected and closed by
 * TestEnv.CloseMessageBoxes. Some tests depend on outside pieces: soffice on the path, a key
 * directory named by ZBTOOLS_USBKEY, and SheetPDFCreator.txt under FileBLL.GetRootPath.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using AxiWebPDF;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;
using ZBTools.BLL;

namespace ZBTools.Tests
{
    /// <summary>PDF 合并与书签、Excel 与图片转 PDF、PDF 检查与签章、清单报表</summary>
    public class PdfTests
    {
        [Fact]
        public void CombinePDF_AppendsPagesWithBookmarksAtTopUnderParentAndAtIndex()
        {
            string dir = TestEnv.NewTempDir();
            string p1 = PdfFiles.Create(Path.Combine(dir, "1.pdf"), "A", 3);
            PDFHelper.AddPdfOutline(p1, "第一章", 1);
            // Appending a 2-page file to a 3-page file gives 5 pages. The new bookmark points at
            // the first appended page, 3 + 1 = 4.
            PDFHelper.CombinePDF(p1, PdfFiles.Create(Path.Combine(dir, "2.pdf"), "B", 2), "第二章");
            Assert.Equal(5, PdfFiles.Pages(p1));
            Assert.Equal(new[] { "第一章→1", "第二章→4" }, PdfFiles.Bookmarks(p1));

            // The expected list shows that a new top-level "第三章" is created at the appended page
            // 6, with "资格审查" nested under it.
            PDFHelper.CombinePDF(p1, PdfFiles.Create(Path.Combine(dir, "3.pdf"), "C", 1), "资格审查", true, 3, "第三章");
            Assert.Equal(new[] { "第一章→1", "第二章→4", "第三章→6", "第三章/资格审查→6" }, PdfFiles.Bookmarks(p1));

            string saved = Path.Combine(dir, "合并.pdf");
            // With an output path given, p1 stays at 6 pages and the result goes to saved (6 + 2 =
            // 8 pages). With false, 2 and an empty parent name, "附件" lands under the second
            // top-level bookmark, "第二章", at page 7.
            PDFHelper.CombinePDF(p1, PdfFiles.Create(Path.Combine(dir, "4.pdf"), "D", 2), "附件", false, 2, "", saved);
            Assert.Equal(8, PdfFiles.Pages(saved));
            Assert.Equal(new[] { "第一章→1", "第二章→4", "第二章/附件→7", "第三章→6", "第三章/资格审查→6" }, PdfFiles.Bookmarks(saved));
            Assert.Equal(6, PdfFiles.Pages(p1));
            // Searching only after "C1" shows that the D pages follow the page appended before
            // them.
            Assert.Contains("D1", WordPdfTests.PdfText(saved).Substring(WordPdfTests.PdfText(saved).IndexOf("C1")));

            // 合并出错：提示、删除输出文件并抛出第一个文件路径
            Exception error = null;
            // Record.Exception catches the throw so the test can check its message, while the
            // dialog text is returned in boxes.
            List<string> boxes = TestEnv.CloseMessageBoxes(() => error = Record.Exception(() =>
                PDFHelper.CombinePDF(p1, Path.Combine(dir, "没有.pdf"), "x", false, 0, "", saved)));
            Assert.Equal(p1, error.Message);
            Assert.Contains(boxes, b => b.Contains("合并pdf文件出错"));
            Assert.False(File.Exists(saved));

            // 保存到第一个文件的合并出错时，第一个文件不动
            TestEnv.CloseMessageBoxes(() => Record.Exception(() => PDFHelper.CombinePDF(p1, Path.Combine(dir, "没有.pdf"), "x")));
            Assert.Equal(6, PdfFiles.Pages(p1));
        }

        [Fact]
        public void CombinePDF_KeepsBookmarksThatJumpToNamedDestinations()
        {
            string dir = TestEnv.NewTempDir();
            // Bookmarks that jump by destination name must still resolve to pages 1 and 2 after
            // the merge. The appended file's bookmark comes third.
            string p1 = PdfFiles.CreateWithNamedOutline(Path.Combine(dir, "招标.pdf"), "投标须知", "评标办法");
            PDFHelper.CombinePDF(p1, PdfFiles.Create(Path.Combine(dir, "2.pdf"), "B", 1), "附件");
            Assert.Equal(new[] { "投标须知→1", "评标办法→2", "附件→3" }, PdfFiles.Bookmarks(p1));
        }

        [Fact]
        public void AddPdfOutline_FirstPageReplacesOldBookmarks()
        {
            string pdf = PdfFiles.Create(Path.Combine(TestEnv.NewTempDir(), "a.pdf"), "A", 3);
            // A bookmark added at page 1 clears the earlier ones, so "旧" is gone and only "封面" and
            // "正文" remain.
            PDFHelper.AddPdfOutline(pdf, "旧", 2);
            PDFHelper.AddPdfOutline(pdf, "封面", 1);
            PDFHelper.AddPdfOutline(pdf, "正文", 3);
            Assert.Equal(new[] { "封面→1", "正文→3" }, PdfFiles.Bookmarks(pdf));
            // Page 4 of a 3-page file is rejected with IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => PDFHelper.AddPdfOutline(pdf, "超出", 4));
        }

        /// <summary>
        /// Builds a minimal xlsx with one sheet, "清单". A1 holds the inline string "合计" and B1 holds
        /// the number 1500.5. The package is saved when the using block disposes it.
        /// </summary>
        private static string Workbook(string path)
        {
            using (var doc = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart wb = doc.AddWorkbookPart();
                wb.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();
                WorksheetPart ws = wb.AddNewPart<WorksheetPart>();
                ws.Worksheet = new Worksheet(new SheetData(new Row(new Cell { CellReference = "A1", DataType = CellValues.InlineString, InlineString = new InlineString(new Text("合计")) },
                    new Cell { CellReference = "B1", CellValue = new CellValue("1500.5") })));
                // The sheet entry refers to the worksheet part by its relationship id, so the part
                // must be added before the id is read.
                wb.Workbook.AppendChild(new Sheets(new Sheet { Id = wb.GetIdOfPart(ws), SheetId = 1, Name = "清单" }));
            }
            return path;
        }

        [Fact]
        public void ExcelToPdf_XlsxAndXls()
        {
            string dir = TestEnv.NewTempDir();
            string xlsx = Workbook(Path.Combine(dir, "清单.xlsx"));
            Assert.True(PDFHelper.ExcelToPdf(xlsx, Path.Combine(dir, "x.pdf")));
            // The extracted text runs the two cells together without a separator, giving
            // "合计1500.5".
            Assert.Contains("合计1500.5", WordPdfTests.PdfText(Path.Combine(dir, "x.pdf")));

            // soffice converts the xlsx into 清单.xls in the same directory. The UserInstallation
            // option keeps its profile inside the temp directory.
            TestEnv.Run("soffice", "--headless -env:UserInstallation=file://" + dir + "/lo --convert-to xls --outdir \"" + dir + "\" \"" + xlsx + "\"");
            Assert.True(PDFHelper.ExcelToPdf(Path.Combine(dir, "清单.xls"), Path.Combine(dir, "y.pdf")));
            Assert.Contains("合计", WordPdfTests.PdfText(Path.Combine(dir, "y.pdf")));

            // ok starts as true, so the assertion below proves ExcelToPdf actually returned false.
            bool ok = true;
            List<string> boxes = TestEnv.CloseMessageBoxes(() => ok = PDFHelper.ExcelToPdf(Path.Combine(dir, "没有.xls"), Path.Combine(dir, "z.pdf")));
            Assert.False(ok);
            Assert.Contains(boxes, b => b.Contains("转换Excel文件出错"));
        }

        [Fact]
        public void IsPdfFileOkAndIsSignPDF_CountSignatures()
        {
            TestEnv.InsertKey(true);
            string dir = TestEnv.NewTempDir();
            var reader = new AxPDFReader();
            string pdf = PdfFiles.Create(Path.Combine(dir, "投标函.pdf"), "A", 1);
            string broken = Path.Combine(dir, "坏.pdf");
            // The file starts with a PDF header but has no body, so IsPdfFileOk must look past the
            // header.
            File.WriteAllText(broken, "%PDF-1.4 broken");
            Assert.True(PDFHelper.IsPdfFileOk(reader, pdf));
            Assert.False(PDFHelper.IsPdfFileOk(reader, broken));

            var bll = new TBBLL();
            // count starts at -1 so that reading 0 afterwards proves IsSignPDF set it.
            int count = -1;
            Assert.False(bll.IsSignPDF(pdf, reader, ref count));
            Assert.Equal(0, count);
            // Each Sign call appends one more signature as an incremental update. That is why the
            // count becomes 2 and the file still passes IsPdfFileOk.
            PdfFiles.Sign(pdf, Environment.GetEnvironmentVariable("ZBTOOLS_USBKEY"));
            PdfFiles.Sign(pdf, Environment.GetEnvironmentVariable("ZBTOOLS_USBKEY"));
            Assert.True(bll.IsSignPDF(pdf, reader, ref count));
            Assert.Equal(2, count);
            Assert.True(PDFHelper.IsPdfFileOk(reader, pdf));
            // A missing file returns false rather than throwing.
            Assert.False(bll.IsSignPDF(Path.Combine(dir, "没有.pdf"), reader, ref count));
        }

        /// <summary>
        /// A 100×50 jpg is placed at its own size. A 2000×1000 png is scaled to width 545, and its
        /// height becomes 1000 × 545 / 2000 = 272.5. The expected string holds the scale entries of
        /// the image's transform in the page content.
        /// </summary>
        [Theory]
        [InlineData("jpg", 100, 50, "100 0 0 50")]
        [InlineData("png", 2000, 1000, "545 0 0 272.5")]
        public void Jpg2PDF_PlacesImageScaledToPage(string format, int width, int height, string matrix)
        {
            string dir = TestEnv.NewTempDir();
            string image = Path.Combine(dir, "扫描件." + format);
            using (var bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.Clear(System.Drawing.Color.SteelBlue);
                bmp.Save(image, format == "png" ? ImageFormat.Png : ImageFormat.Jpeg);
            }
            string pdf = Path.Combine(dir, "扫描件.pdf");
            PDFHelper.Jpg2PDF(image, pdf);
            var reader = new iTextSharp.text.pdf.PdfReader(pdf);
            Assert.Equal(1, reader.NumberOfPages);
            // The content stream is decoded as ASCII and searched for the scale numbers.
            Assert.Contains(matrix, Encoding.ASCII.GetString(reader.GetPageContent(1)));
        }

        [Fact]
        public void BillPdfs_ZBTBAndKZJ()
        {
            string dir = TestEnv.NewTempDir();
            string bill = Path.Combine(dir, "清单.xml");
            // The bill file holds only an empty root element, and the path "封面.jpg" below names a
            // file the test never creates.
            File.WriteAllText(bill, "<bill/>");
            string desc = PdfFiles.Create(Path.Combine(dir, "总说明.pdf"), "S", 1);
            var bll = new BILLBLL();

            Assert.True(bll.GenZBBillPDF(bill, Path.Combine(dir, "zb.pdf"), Path.Combine(dir, "封面.jpg"), desc));
            string text = WordPdfTests.PdfText(Path.Combine(dir, "zb.pdf"));
            Assert.Contains("JiangSuNJZBSheetCreatorGB2013", text);
            Assert.Contains("清单.xml", text);
            Assert.Contains("建设项目招标汇总表", text);
            // The description PDF exists but its pages hold "S1", so this only checks that the
            // text "总说明PDF" does not appear.
            Assert.DoesNotContain("总说明PDF", text);
            // Generating the ZB bill rewrites SheetPDFCreator.txt under the root path. Its first
            // line, read as gb2312, names the creator.
            Assert.Equal("Creator=JiangSuNJZBSheetCreatorGB2013", File.ReadAllLines(Path.Combine(FileBLL.GetRootPath(), "SheetPDFCreator.txt"), Encoding.GetEncoding("gb2312"))[0]);

            Assert.True(bll.GenTBBillPDF(bill, Path.Combine(dir, "tb.pdf")));
            Assert.Contains("单位工程投标报价汇总表", WordPdfTests.PdfText(Path.Combine(dir, "tb.pdf")));
            Assert.True(bll.GenKZJBillPDF(bill, Path.Combine(dir, "kzj.pdf")));
            Assert.Contains("单位工程控制价报价汇总表", WordPdfTests.PdfText(Path.Combine(dir, "kzj.pdf")));

            // A missing description PDF, or a missing bill XML below, makes generation return
            // false and leaves no output file.
            Assert.False(bll.GenZBBillPDF(bill, Path.Combine(dir, "no.pdf"), "", Path.Combine(dir, "没有.pdf")));
            Assert.False(bll.GenTBBillPDF(Path.Combine(dir, "没有.xml"), Path.Combine(dir, "no.pdf")));
            Assert.False(bll.GenKZJBillPDF(Path.Combine(dir, "没有.xml"), Path.Combine(dir, "no.pdf")));
            Assert.False(File.Exists(Path.Combine(dir, "no.pdf")));
        }
    }
}
