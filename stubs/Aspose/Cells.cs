// 替身：Aspose.Cells。只有 PDFHelper.ExcelToPdf 用到的 Workbook(path).Save(pdf, SaveFormat.Pdf)，由 LibreOffice 转换。
using System;
using System.IO;

namespace Aspose.Cells
{
    public enum SaveFormat
    {
        Pdf = 13,
    }

    public class Workbook
    {
        private readonly string _path;

        public Workbook(string file)
        {
            if (!File.Exists(file)) throw new FileNotFoundException("文件不存在", file);
            _path = file;
        }

        public void Save(string fileName, SaveFormat saveFormat)
        {
            // Any format other than Pdf throws here, unlike Aspose.Cells, which also saves
            // spreadsheet formats.
            if (saveFormat != SaveFormat.Pdf) throw new NotSupportedException(saveFormat.ToString());
            ZBTools.Stubs.LibreOffice.Convert(_path, Path.GetExtension(_path), "pdf", fileName);
        }
    }
}
