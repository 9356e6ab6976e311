// 替身：Microsoft.Office.Interop.Word。没有 Word，这里只有 PDFHelper.Office2007WordToPdf 用到的成员：
// 打开文档并用 LibreOffice 导出为 PDF，wdExportCreateWordBookmarks 时 Word 书签成为 PDF 书签。
using System;
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Each enum has only the member used here, unlike Word's, which also has wdExportFormatXPS and
    /// more.
    /// </summary>
    public enum WdExportFormat { wdExportFormatPDF = 17 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }
    public enum WdExportRange { wdExportAllDocument = 0 }
    public enum WdExportItem { wdExportDocumentWithMarkup = 7 }
    public enum WdExportCreateBookmarks { wdExportCreateWordBookmarks = 2 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0 }
    public enum WdOriginalFormat { wdOriginalDocumentFormat = 1 }

    public interface Application
    {
        bool Visible { get; set; }
        Documents Documents { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class ApplicationClass : Application
    {
        private readonly Documents _documents = new Documents();

        public bool Visible { get; set; }

        public Documents Documents
        {
            get { return _documents; }
        }

        /// <summary>
        /// Empty, unlike Word, which quits the application.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }

    public class Documents
    {
        /// <summary>
        /// Only FileName is read; all other arguments are ignored.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = (string)FileName;
            if (!File.Exists(path)) throw new FileNotFoundException("文件不存在", path);
            return new DocumentClass(path);
        }
    }

    public interface Document
    {
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor,
            WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM,
            WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr);
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class DocumentClass : Document
    {
        private readonly string _path;

        internal DocumentClass(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Any format but PDF throws. Range, From, To, OpenAfterExport, OptimizeFor and
        /// UseISO19005_1 are ignored, so the whole document is always exported.
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor,
            WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM,
            WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            if (ExportFormat != WdExportFormat.wdExportFormatPDF) throw new NotSupportedException(ExportFormat.ToString());
            string docx = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".docx");
            try
            {
                File.WriteAllBytes(docx, ZBTools.Stubs.LibreOffice.ReadDocx(_path));
                ZBTools.Stubs.LibreOffice.WordToPdf(docx, OutputFileName, CreateBookmarks == WdExportCreateBookmarks.wdExportCreateWordBookmarks ? 1 : 0);
            }
            finally
            {
                File.Delete(docx);
            }
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }
}
