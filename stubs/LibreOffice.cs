// 替身的公用部分：用 LibreOffice（soffice --headless）转换文档格式，供 Aspose.Words、Aspose.Cells 与 Word 替身使用。
using System;
using System.Diagnostics;
using System.IO;

namespace ZBTools.Stubs
{
    internal static class LibreOffice
    {
        /// <summary>
        /// 把 source 转换为 format（pdf、docx…），写到 target。sourceExtension 为源文件应有的扩展名（如 .docx）。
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
                    "--headless -env:UserInstallation=file://{0}/profile --convert-to {1} --outdir \"{0}\" \"{2}\"", work, format, input))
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
                string output = Path.Combine(work, "in." + format);
                if (!File.Exists(output)) throw new IOException("LibreOffice 未能转换文件：" + source);
                File.Copy(output, target, true);
            }
            finally
            {
                try { Directory.Delete(work, true); } catch (IOException) { }
            }
        }
    }
}
