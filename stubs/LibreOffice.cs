// 替身的公用部分：用 LibreOffice（soffice --headless）转换文档格式，供 Aspose.Words、Aspose.Cells 与 Word 替身使用；
// Word 书签经命名目标成为 PDF 书签。
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.util;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using iTextSharp.text.pdf;

namespace ZBTools.Stubs
{
    internal static class LibreOffice
    {
        /// <summary>
        /// 把 source 转换为 format（pdf、docx…，可带导出过滤器及其选项），写到 target。sourceExtension 为源文件应有的扩展名（如 .docx）。
        /// </summary>
        public static void Convert(string source, string sourceExtension, string format, string target)
        {
            string work = Path.Combine(Path.GetTempPath(), "zbtools-lo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            try
            {
                string input = Path.Combine(work, "in" + sourceExtension);
                File.Copy(source, input);
                var psi = new ProcessStartInfo("soffice", string.Format(
                    "--headless -env:UserInstallation=file://{0}/profile --convert-to \"{1}\" --outdir \"{0}\" \"{2}\"", work, format, input))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                using (Process p = Process.Start(psi))
                {
                    p.StandardOutput.ReadToEnd();
                    p.StandardError.ReadToEnd();
                    p.WaitForExit();
                }
                string output = Path.Combine(work, "in." + format.Split(':')[0]);
                if (!File.Exists(output)) throw new IOException("LibreOffice 未能转换文件：" + source);
                File.Copy(output, target, true);
            }
            finally
            {
                try { Directory.Delete(work, true); } catch (IOException) { }
            }
        }

        /// <summary>Word 文档的 .docx 内容：.docx 原样读出，Word 97 的 .doc 先经 LibreOffice 转为 .docx</summary>
        public static byte[] ReadDocx(string fileName)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            if (bytes.Length >= 2 && bytes[0] == 'P' && bytes[1] == 'K') return bytes;
            string docx = Path.GetTempFileName();
            try
            {
                Convert(fileName, ".doc", "docx", docx);
                return File.ReadAllBytes(docx);
            }
            finally
            {
                File.Delete(docx);
            }
        }

        /// <summary>
        /// Word 文档（.docx）转为 PDF。outlineLevel 为 1 及以上时，文档的每个书签（“_”开头的隐藏书签除外）成为该级的
        /// PDF 书签，以书签名为题，指向书签所在页：LibreOffice 把书签导出为命名目标，iTextSharp 按页插入书签。
        /// </summary>
        public static void WordToPdf(string docx, string target, int outlineLevel)
        {
            if (outlineLevel < 1)
            {
                Convert(docx, ".docx", "pdf", target);
                return;
            }
            Convert(docx, ".docx", "pdf:writer_pdf_Export:{\\\"ExportBookmarksToPDFDestination\\\":{\\\"type\\\":\\\"boolean\\\",\\\"value\\\":\\\"true\\\"}}", target);
            List<string> names;
            using (var doc = WordprocessingDocument.Open(docx, false))
            {
                names = doc.MainDocumentPart.Document.Body.Descendants<BookmarkStart>().Select(b => b.Name?.Value)
                    .Where(n => !string.IsNullOrEmpty(n) && !n.StartsWith("_")).Distinct().ToList();
            }
            var reader = new PdfReader(File.ReadAllBytes(target));
            INullValueDictionary<string, string> destinations = SimpleNamedDestination.GetNamedDestination(reader, true);
            IList<INullValueDictionary<string, object>> outline = SimpleBookmark.GetBookmark(reader) ?? new List<INullValueDictionary<string, object>>();
            var entries = names.Select(n => new { Title = n, Destination = destinations[DestinationName(n)] }).Where(e => e.Destination != null)
                .Select(e => new { e.Title, Page = int.Parse(e.Destination.Split(' ')[0]) }).OrderBy(e => e.Page);
            foreach (var entry in entries)
            {
                var bookmark = new NullValueDictionary<string, object>();
                bookmark["Title"] = entry.Title;
                bookmark["Action"] = "GoTo";
                bookmark["Page"] = entry.Page + " Fit";
                Insert(outline, bookmark, entry.Page, outlineLevel);
            }
            using (var fs = new FileStream(target, FileMode.Create))
            {
                var stamper = new PdfStamper(reader, fs);
                stamper.Outlines = outline;
                stamper.Close();
            }
        }

        /// <summary>LibreOffice 导出的命名目标名：书签名经百分号编码（UTF-8），字母数字以外的字符再写成其十六进制码</summary>
        private static string DestinationName(string bookmarkName)
        {
            var name = new StringBuilder();
            foreach (char c in Uri.EscapeDataString(bookmarkName))
                name.Append(c < 128 && char.IsLetterOrDigit(c) ? c.ToString() : ((int)c).ToString("X2"));
            return name.ToString();
        }

        /// <summary>按页插入：放在页号不大于 page 的条目之后，level 大于 1 时放进其前一条目的下级</summary>
        private static void Insert(IList<INullValueDictionary<string, object>> list, INullValueDictionary<string, object> bookmark, int page, int level)
        {
            int at = list.TakeWhile(e => PageOf(e) <= page).Count();
            if (level > 1 && at > 0)
            {
                var kids = list[at - 1]["Kids"] as IList<INullValueDictionary<string, object>>;
                if (kids == null) list[at - 1]["Kids"] = kids = new List<INullValueDictionary<string, object>>();
                Insert(kids, bookmark, page, level - 1);
                return;
            }
            list.Insert(at, bookmark);
        }

        private static int PageOf(INullValueDictionary<string, object> bookmark)
        {
            int page;
            string value = bookmark["Page"] as string;
            return value != null && int.TryParse(value.Split(' ')[0], out page) ? page : 0;
        }
    }
}
