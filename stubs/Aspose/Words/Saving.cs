// 替身：Aspose.Words.Saving 的 PDF 保存选项。PDF 由 LibreOffice 生成；DefaultBookmarksOutlineLevel 为 1 及以上时，
// 文档的每个书签成为该级的 PDF 书签，指向书签所在页，为 0 时不加。ImageCompression、JpegQuality 不起作用。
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
