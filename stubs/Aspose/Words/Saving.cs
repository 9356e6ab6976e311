// 替身：Aspose.Words.Saving 的 PDF 保存选项。PDF 由 LibreOffice 生成，Word 书签照例成为 PDF 书签。
namespace Aspose.Words.Saving
{
    public enum PdfImageCompression
    {
        Auto = 0,
        Jpeg = 1,
    }

    public class OutlineOptions
    {
        public int DefaultBookmarksOutlineLevel { get; set; }
    }

    public class PdfSaveOptions
    {
        public PdfSaveOptions()
        {
            OutlineOptions = new OutlineOptions();
        }

        public OutlineOptions OutlineOptions { get; private set; }
        public PdfImageCompression ImageCompression { get; set; }
        public int JpegQuality { get; set; }
    }
}
