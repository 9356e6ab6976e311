/*
 * Tests the Word-to-PDF helpers by reading the PDFs back, with text taken through the pdftotext
 * tool and outline entries through PdfFiles.Bookmarks. For WordToPdf it also covers the switch to
 * the Word route, which needs a registered Word installation and a file over the size limit.
 */
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Win32;
using Xunit;
using static ZBTools.Tests.Docx;

namespace ZBTools.Tests
{
    /// <summary>Word 转 PDF：Aspose 路径、预热、Office 路径（注册表有 Word 且文件大于 50M）</summary>
    public class WordPdfTests
    {
        internal static string PdfText(string pdf)
        {
            // pdftotext writes the text next to the PDF. All whitespace is then removed, so
            // phrases broken across lines or table cells still match as one string.
            string txt = pdf + ".txt";
            TestEnv.Run("pdftotext", "-enc UTF-8 \"" + pdf + "\" \"" + txt + "\"");
            return System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(txt), "\\s", "");
        }

        [Fact]
        public void MSWord2PDF_WordToPdfAndWarmUp()
        {
            string dir = TestEnv.NewTempDir();
            string word = Create(Path.Combine(dir, "投标函.doc"), P("投标函正文"), T(2, 2, (r, c) => "单元格" + r + c));
            string pdf = Path.Combine(dir, "投标函.pdf");
            Assert.True(PDFHelper.MSWord2PDF(word, pdf));
            Assert.Contains("投标函正文", PdfText(pdf));
            // Cell text is 单元格 followed by row and column, so 单元格11 is the cell at row 1, column
            // 1.
            Assert.Contains("单元格11", PdfText(pdf));
            Assert.False(PDFHelper.MSWord2PDF(Path.Combine(dir, "没有.doc"), pdf));

            File.Delete(pdf);
            Assert.True(PDFHelper.WordToPdf(word, pdf));
            Assert.Contains("投标函正文", PdfText(pdf));

            // An empty path and a folder without initPDFChange.doc both fail; with that file
            // present, the warm-up writes initPDFChange.pdf next to it.
            Assert.False(YDWord.InitAsposePDFChange(""));
            Assert.False(YDWord.InitAsposePDFChange(TestEnv.NewTempDir()));
            File.Copy(word, Path.Combine(dir, "initPDFChange.doc"));
            Assert.True(YDWord.InitAsposePDFChange(dir));
            Assert.True(File.Exists(Path.Combine(dir, "initPDFChange.pdf")));
        }

        private static Paragraph Marked(string name, int id, string text)
        {
            Paragraph p = P(text);
            p.PrependChild(new BookmarkStart { Name = name, Id = id.ToString() });
            p.AppendChild(new BookmarkEnd { Id = id.ToString() });
            return p;
        }

        [Fact]
        public void MSWord2PDFAndOffice2007WordToPdf_WordBookmarksBecomeOutlineEntries()
        {
            string dir = TestEnv.NewTempDir();
            // The page break puts the second bookmark on page 2, so each outline entry is expected
            // as name→page.
            string word = Create(Path.Combine(dir, "投标函.docx"), Marked("投标函正文", 1, "投标函"), new Paragraph(new Run(new Break { Type = BreakValues.Page })),
                Marked("Appendix_B", 2, "附录"));
            string pdf = Path.Combine(dir, "投标函.pdf");
            Assert.True(PDFHelper.MSWord2PDF(word, pdf));
            Assert.Equal(new[] { "投标函正文→1", "Appendix_B→2" }, PdfFiles.Bookmarks(pdf));

            File.Delete(pdf);
            Assert.True(PDFHelper.Office2007WordToPdf(word, pdf));
            Assert.Equal(new[] { "投标函正文→1", "Appendix_B→2" }, PdfFiles.Bookmarks(pdf));
        }

        [Fact]
        public void WordToPdf_LargeFileGoesThroughWordWhenInstalled()
        {
            string dir = TestEnv.NewTempDir();
            const string key = @"SOFTWARE\Microsoft\Office\16.0\Word\InstallRoot";
            // Expects no Word 16.0 install root to be registered before the test writes one.
            Assert.False(PDFHelper.validUpOffice2003());
            try
            {
                using (RegistryKey install = Registry.LocalMachine.CreateSubKey(key)) install.SetValue("Path", dir + "/");
                // The registry Path alone is not enough; validUpOffice2003 also needs WINWORD.EXE
                // inside that folder.
                Assert.False(PDFHelper.validUpOffice2003());
                File.WriteAllText(Path.Combine(dir, "WINWORD.EXE"), "");
                Assert.True(PDFHelper.validUpOffice2003());

                string word = Create(Path.Combine(dir, "大文件.docx"), P("大文件正文"));
                using (var doc = WordprocessingDocument.Open(word, true))
                {
                    // 52 MiB of seeded random bytes do not compress, so the saved package stays
                    // above 51 MiB (53,477,376 bytes), which is past the size at which WordToPdf
                    // uses Word.
                    var data = new byte[52 * 1024 * 1024];
                    new System.Random(2).NextBytes(data);
                    doc.MainDocumentPart.AddImagePart(ImagePartType.Png).FeedData(new MemoryStream(data));
                }
                Assert.True(new FileInfo(word).Length > 51L * 1024 * 1024);
                string pdf = Path.Combine(dir, "大文件.pdf");
                Assert.True(PDFHelper.WordToPdf(word, pdf));
                Assert.Contains("大文件正文", PdfText(pdf));
                Assert.False(PDFHelper.Office2007WordToPdf(Path.Combine(dir, "没有.doc"), pdf));
            }
            finally
            {
                // Removes the whole 16.0 tree; false keeps DeleteSubKeyTree from throwing when the
                // key is already gone.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Office\16.0", false);
            }
        }
    }
}
