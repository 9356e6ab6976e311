// 替身：AxiWebPDF.AxPDFReader（PDF 阅读控件），用 iTextSharp 打开 PDF、数签章、关闭。
using iTextSharp.text.pdf;

namespace AxiWebPDF
{
    public class AxPDFReader
    {
        private PdfReader _reader;

        /// <summary>打开本地PDF，成功返回1，否则返回0</summary>
        public int WebOpenLocalFile(string path)
        {
            WebClose();
            try
            {
                _reader = new PdfReader(path);
                return _reader.NumberOfPages > 0 ? 1 : 0;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        /// <summary>已打开的PDF中的签章（签名域）个数</summary>
        public int SignatureCount()
        {
            return _reader == null ? 0 : _reader.AcroFields.GetSignatureNames().Count;
        }

        public void WebClose()
        {
            if (_reader != null) _reader.Close();
            _reader = null;
        }
    }
}
