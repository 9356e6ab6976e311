// 替身：清单报表 PDF 生成程序 SheetPDFCreator.exe（真实程序按清单数据绘制各张报表）。
// 这里读取旁边的 SheetPDFCreator.txt（GB2312，每行 键=值），写出 PDFFileName 指定的 PDF：
// 生成程序名、清单数据文件及其大小，以及值为 1 的各张表；数据文件不存在时退出码为 1。
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace SheetPDFCreator
{
    internal static class Program
    {
        private static int Main()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var settings = new List<KeyValuePair<string, string>>();
            foreach (string line in File.ReadAllLines(Path.Combine(dir, "SheetPDFCreator.txt"), Encoding.GetEncoding("gb2312")))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) settings.Add(new KeyValuePair<string, string>(line.Substring(0, eq), line.Substring(eq + 1)));
            }
            Func<string, string> get = key => settings.Find(s => s.Key == key).Value ?? "";
            string dataFile = get("DataFileName");
            if (!File.Exists(dataFile))
            {
                Console.Error.WriteLine("清单文件不存在：" + dataFile);
                return 1;
            }
            BaseFont baseFont = BaseFont.CreateFont("STSong-Light", "UniGB-UCS2-H", BaseFont.NOT_EMBEDDED);
            var font = new iTextSharp.text.Font(baseFont, 11);
            var document = new Document(PageSize.A4);
            using (var stream = new FileStream(get("PDFFileName"), FileMode.Create))
            {
                PdfWriter.GetInstance(document, stream);
                document.Open();
                document.Add(new Paragraph(get("Creator"), new iTextSharp.text.Font(baseFont, 16)));
                document.Add(new Paragraph("DataFileName: " + dataFile + " (" + new FileInfo(dataFile).Length + " bytes)", font));
                foreach (var s in settings)
                {
                    if (s.Value == "1") document.Add(new Paragraph(s.Key, font));
                }
                document.Close();
            }
            return 0;
        }
    }
}
