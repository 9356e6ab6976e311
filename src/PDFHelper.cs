/*
 * Produces and assembles PDF files. Word files go through WordToPdf, which sends files over 50 MB
 * to Word automation when validUpOffice2003 finds an installed Word and all others to
 * Aspose.Words. Excel files go through Aspose.Cells and images through iTextSharp. CombinePDF
 * appends one PDF to another and adds bookmarks, its shorter overloads filling in defaults for the
 * seven-argument form, and AddPdfOutline adds a bookmark to an existing file. BuildGLDSheetPDF
 * hands its work to an external SheetPDFCreator.exe, and IsPdfFileOk checks a file by opening it
 * in an AxPDFReader control.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Zip = ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip;
using AxiWebPDF;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Drawing;
using Aspose.Cells;
using Microsoft.Win32;

using Word = Microsoft.Office.Interop.Word;

namespace ZBTools
{
    public class PDFHelper
    {
        /// <summary>
        /// 生成标段清单报价
        /// </summary>
        /// <param name="strParms"></param>
        /// <returns></returns>
        public static bool BuildGLDSheetPDF(string strParms)
        {
            // The parameters travel through SheetPDFCreator.txt beside the executable, written in
            // GB2312 and overwritten on each call. The process starts with no arguments in the
            // startup directory, where that file lies.
            string exeName = "SheetPDFCreator.exe";
            string exePath = Path.Combine(System.Windows.Forms.Application.StartupPath, exeName);
            string strFileParam = Path.Combine(System.Windows.Forms.Application.StartupPath, "SheetPDFCreator.txt");
            // Returns false before writing anything when the executable is absent.
            if (!File.Exists(exePath)) return false;
            File.WriteAllText(strFileParam, strParms, Encoding.GetEncoding("gb2312"));
            string srcDir = System.Windows.Forms.Application.StartupPath;
            System.Diagnostics.ProcessStartInfo myp = new ProcessStartInfo();
            myp.FileName = exePath;
            myp.Arguments = "";
            myp.WorkingDirectory = srcDir;
            try
            {
                Process p = System.Diagnostics.Process.Start(myp);       //启动进程
                // Blocks until the creator exits. The result is true whenever the process started,
                // whatever its exit code; only a failure to start gives false.
                p.WaitForExit();    //等待完成
            }
            catch
            {
                return false;
            }
            return true;
        }

        public static bool MSWord2PDF(string strWord, string strPdf)
        {
            try
            {
                Aspose.Words.Saving.PdfSaveOptions pdfOptions = new Aspose.Words.Saving.PdfSaveOptions();

                // Level-1 bookmarks become the PDF outline, and images are recompressed as JPEG at
                // quality 60 to shrink the output. Any failure, an unreadable source included,
                // returns false with no message.
                pdfOptions.OutlineOptions.DefaultBookmarksOutlineLevel = 1;

                pdfOptions.ImageCompression = Aspose.Words.Saving.PdfImageCompression.Jpeg;

                pdfOptions.JpegQuality = 60;
                Aspose.Words.Document doc = new Aspose.Words.Document(strWord);

                doc.Save(strPdf, pdfOptions);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 将word转化成pdf，当文件大于50M时使用Office转换
        /// </summary>
        /// <param name="sourcePath">源文件路径</param> 
        /// <param name="targetPath">目标文件路径</param>
        /// <returns>true=转换成功</returns> 
        public static bool WordToPdf(string sourcePath, string targetPath)
        {
            //看word文件有多大
            FileInfo fileInfo =  new FileInfo(sourcePath);
            Int64 fSize = fileInfo.Length;
            // Integer division truncates to whole megabytes. 52,428,800 bytes is exactly 50 and
            // stays with Aspose, while 75,000,000 bytes gives 71 and goes to Word when it is
            // installed. FileInfo.Length throws FileNotFoundException for a missing source, and
            // this is not caught here.
            fSize /= (1024 * 1024);
            // validUpOffice2003 is evaluated first, so the registry is scanned on every call, even
            // for small files.
            if (validUpOffice2003() && fSize > 50)
            {
                return Office2007WordToPdf(sourcePath, targetPath);
            }
            else
            {
                return MSWord2PDF(sourcePath, targetPath);
            }
        }

        /// <summary>
        /// 将excel转化成pdf
        /// </summary>
        /// <param name="sourcePath">源文件路径</param> 
        /// <param name="targetPath">目标文件路径</param>
        /// <returns>true=转换成功</returns> 
        public static bool ExcelToPdf(string sourcePath, string targetPath)
        {
            try
            {
                Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook(sourcePath);
                // Any failure is shown to the user in a message box and then reported as false.
                workbook.Save(targetPath, SaveFormat.Pdf);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("转换Excel文件出错：" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 使用Office将word文件转化成pdf
        /// </summary>
        /// <param name="sourcePath">源文件路径</param> 
        /// <param name="targetPath">目标文件路径</param>
        /// <returns>true=转换成功</returns> 
        public static bool Office2007WordToPdf(string sourcePath, string targetPath)
        {
            //启动程序
            Word.Application word = new Word.ApplicationClass();
            // Creating the Word instance is outside the try, so a failure to start Word reaches
            // the caller as an exception rather than as false.
            Microsoft.Office.Interop.Word.Document wd = null;
            try
            {
                word.Visible = false;
                object oSource = sourcePath;
                object ReadOnly = false;//是否只读方式打开
                object AddToRecentFiles = false;
                object PasswordDocument = false;
                object oMissing = System.Reflection.Missing.Value;
                object oValue = System.Reflection.Missing.Value;
                object oValue2 = System.Reflection.Missing.Value;
                object oValue3 = System.Reflection.Missing.Value;
                object oValue4 = System.Reflection.Missing.Value;
                object oValue5 = System.Reflection.Missing.Value;
                object oValue6 = System.Reflection.Missing.Value;
                object oValue7 = true;
                object oValue8 = System.Reflection.Missing.Value;
                object oValue9 = System.Reflection.Missing.Value;
                // Documents.Open binds these by position, not by the variable names. Apart from
                // the path, the three false values after it and oValue7, every argument is
                // Missing, so Word applies its defaults.
                wd = word.Documents.Open(
                    ref oSource, ref ReadOnly, ref AddToRecentFiles,
                    ref PasswordDocument, ref oMissing, ref oValue, ref oValue2,
                    ref oValue3, ref oValue4, ref oValue5, ref oValue6, ref oValue7,
                    ref oValue8, ref oValue9, ref oMissing, ref oMissing);
                // Exports the whole document as print-optimized PDF and turns Word bookmarks into
                // PDF bookmarks.
                wd.ExportAsFixedFormat(targetPath,
                     Word.WdExportFormat.wdExportFormatPDF, false,
                     Word.WdExportOptimizeFor.wdExportOptimizeForPrint,
                     Word.WdExportRange.wdExportAllDocument, 1, 1,
                     Word.WdExportItem.wdExportDocumentWithMarkup, true, true,
                     Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks,
                     false, true, false, ref oMissing);
            }
            catch (System.Exception ex)
            {
                return false;
            }
            finally
            {
                // Runs on success and failure alike: the document is closed without saving and the
                // hidden Word instance started above is told to quit, even after the catch has
                // returned false.
                object SaveOption = Word.WdSaveOptions.wdDoNotSaveChanges;
                object OriginalFormat = Word.WdOriginalFormat.wdOriginalDocumentFormat;
                object RouteDocument = false;
                if (wd != null)
                    wd.Close(ref SaveOption, ref OriginalFormat, ref RouteDocument);
                word.Quit(ref SaveOption, ref OriginalFormat, ref RouteDocument);
            }
            return true;
        }

        /// <summary>
        /// 图片转换为PDF
        /// </summary>
        /// <param name="jpgfile"></param>
        /// <param name="pdf"></param>
        public static void Jpg2PDF(string jpgfile, string pdf)
        {
            iTextSharp.text.Document document = new iTextSharp.text.Document(PageSize.A4, 25, 25, 25, 25);

            //创建文件流 
            using (FileStream stream = new FileStream(pdf, FileMode.Create, FileAccess.Write, FileShare.None))
            {

                // The writer is attached before Open, and Close runs inside the using block so the
                // PDF is completed before the file stream is closed.
                PdfWriter.GetInstance(document, stream);

                document.Open();

                // The image is opened with FileShare.ReadWrite so it can be read while another
                // process still holds it open for writing.
                using (FileStream fs = new FileStream(jpgfile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    //创建图片文件流 
                    iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(fs);

                    // Scaling happens only when the image is taller than 792 or wider than 545
                    // points, the area inside the margins. ScaleToFit keeps the aspect ratio, so
                    // 1000 x 500 becomes 545 x 272.5. Smaller images keep their native size.
                    if (image.Height > PageSize.A4.Height - 50)
                    {

                        image.ScaleToFit(PageSize.A4.Width - 50, PageSize.A4.Height - 50);
                    }
                    else if (image.Width > PageSize.A4.Width - 50)
                    {

                        image.ScaleToFit(PageSize.A4.Width - 50, PageSize.A4.Height - 50);
                    }

                    image.Alignment = Element.ALIGN_MIDDLE;
                    document.Add(image);
                }
                document.Close();

            }
        }

        //检测电脑是否安装有office2003以上版本
        public static bool validUpOffice2003()
        {
            bool flag = false;
            // Version keys 12.0 to 20.0 are probed in order, and the first whose InstallRoot Path
            // leads to WINWORD.EXE ends the search. The path is joined without a separator, so the
            // registry value must end in a backslash for the file check to match.
            string[] versions = new string[] { "12.0", "13.0", "14.0", "15.0", "16.0", "17.0", "18.0", "19.0", "20.0" };
            RegistryKey key = Registry.LocalMachine;
            foreach (string version in versions)
            {
                RegistryKey subKey = key.OpenSubKey("SOFTWARE\\Microsoft\\Office\\" + version + "\\Word\\InstallRoot\\");
                if (subKey != null)
                {
                    string wordPath = subKey.GetValue("Path").ToString();
                    subKey.Close();
                    if (File.Exists(wordPath + "WINWORD.EXE"))
                    {
                        flag = true;
                        break;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// 添加PDF章节
        /// </summary>
        /// <param name="pdfPath">pdf文件全路径</param>
        /// <param name="pdfOutlineTitle">章节标题</param>
        /// <param name="pdfOutlinePage">pdf中的页数</param>
        public static void AddPdfOutline(string pdfPath, string pdfOutlineTitle, int pdfOutlinePage)
        {
            Aspose.Pdf.Document doc = new Aspose.Pdf.Document(pdfPath);
            //当开始添加书签的时候 ，先删除原有的书签
            if (!string.IsNullOrEmpty(pdfOutlineTitle) && pdfOutlinePage == 1)
            {
                doc.Outlines.Delete();
            }
            Aspose.Pdf.OutlineItemCollection outline = new Aspose.Pdf.OutlineItemCollection(doc.Outlines);
            outline.Title = pdfOutlineTitle;
            outline.Italic = true;
            outline.Bold = true;
            // The item is a bold italic top-level bookmark jumping to Pages[pdfOutlinePage], which
            // Aspose.Pdf numbers from 1; the file is then saved over itself.
            outline.Action = new Aspose.Pdf.InteractiveFeatures.GoToAction(doc.Pages[pdfOutlinePage]);
            doc.Outlines.Add(outline);
            doc.Save(pdfPath);//增加新的内容，
        }

        /// <summary>
        /// 合并PDF
        /// </summary>
        /// <param name="pdfPath1">第一个pdf</param>
        /// <param name="pdfPath2">第二个pdf</param>
        /// <param name="pdfOutlineTitle2">在新的pdf中添加章节名称</param>
        public static void CombinePDF(string pdfPath1, string pdfPath2, string pdfOutlineTitle2)
        {
            // Appends pdfPath2 to pdfPath1, saves the result over pdfPath1 and, when a title is
            // given, adds one top-level bookmark.
            CombinePDF(pdfPath1, pdfPath2, pdfOutlineTitle2, false, 0, "");
        }

        /// <summary>
        /// 合并PDF，保存到第一个pdf
        /// </summary>
        /// <param name="pdfPath1">第一个pdf</param>
        /// <param name="pdfPath2">第二个pdf</param>
        /// <param name="pdfOutlineTitle2">在新的pdf中添加章节名称</param>
        /// <param name="isAddParentOutline">是否增加父级目录</param>
        /// <param name="parentOutLineIndex">父级目录的索引</param>
        /// <param name="parentOutLineTitle">在新的pdf中添加父级目录的名称</param>
        public static void CombinePDF(string pdfPath1, string pdfPath2, string pdfOutlineTitle2, bool isAddParentOutline, int parentOutLineIndex, string parentOutLineTitle)
        {
            CombinePDF(pdfPath1, pdfPath2, pdfOutlineTitle2, isAddParentOutline, parentOutLineIndex, parentOutLineTitle, pdfPath1);
        }

        /// <summary>
        /// 合并PDF
        /// </summary>
        /// <param name="pdfPath1">第一个pdf</param>
        /// <param name="pdfPath2">第二个pdf</param>
        /// <param name="pdfOutlineTitle2">在新的pdf中添加章节名称</param>
        /// <param name="isAddParentOutline">是否增加父级目录</param>
        /// <param name="parentOutLineIndex">父级目录的索引</param>
        /// <param name="parentOutLineTitle">在新的pdf中添加父级目录的名称</param>
        /// <param name="savePath">保存Pdf文件的路径</param>
        public static void CombinePDF(string pdfPath1, string pdfPath2, string pdfOutlineTitle2, bool isAddParentOutline, int parentOutLineIndex, string parentOutLineTitle, string savePath)
        {
            try
            {
                Aspose.Pdf.Document srcPdfDocument1 = new Aspose.Pdf.Document(pdfPath1);
                Aspose.Pdf.Document srcPdfDocument2 = new Aspose.Pdf.Document(pdfPath2);

                //合并后新增加的页的索引
                int newAddPageindex = srcPdfDocument1.Pages.Count + 1;
                //将PDF2 追加到PDF1后面
                srcPdfDocument1.Pages.Add(srcPdfDocument2.Pages);

                // With an empty title no bookmark is added at all, even when isAddParentOutline is
                // true.
                if (!string.IsNullOrEmpty(pdfOutlineTitle2))
                {
                    Aspose.Pdf.OutlineItemCollection pdfParentOutline;//父级章节
                    if (isAddParentOutline)
                    {
                        // The parent bookmark is a top-level item pointing to the same first
                        // appended page. It does not become the parent of outline2 by itself,
                        // which is nested only through parentOutLineIndex, so with
                        // isAddParentOutline true and index 0 both end up as top-level siblings.
                        pdfParentOutline = new Aspose.Pdf.OutlineItemCollection(srcPdfDocument1.Outlines);
                        pdfParentOutline.Title = parentOutLineTitle;
                        pdfParentOutline.Italic = true;
                        pdfParentOutline.Bold = true;
                        pdfParentOutline.Action = new Aspose.Pdf.InteractiveFeatures.GoToAction(srcPdfDocument1.Pages[newAddPageindex]);
                        srcPdfDocument1.Outlines.Add(pdfParentOutline);
                    }

                    Aspose.Pdf.OutlineItemCollection outline2 = new Aspose.Pdf.OutlineItemCollection(srcPdfDocument1.Outlines);
                    outline2.Title = pdfOutlineTitle2;
                    outline2.Italic = true;
                    outline2.Bold = true;
                    outline2.Action = new Aspose.Pdf.InteractiveFeatures.GoToAction(srcPdfDocument1.Pages[newAddPageindex]);//跳转到PDF2的第一页
                    if (parentOutLineIndex <= 0)
                    {
                        srcPdfDocument1.Outlines.Add(outline2);
                    }
                    else
                    {
                        // A positive index nests the new bookmark under the existing top-level
                        // entry at that index; zero or a negative index keeps it at the top level.
                        srcPdfDocument1.Outlines[parentOutLineIndex].Add(outline2);
                    }
                }

                //合并后保存PDF
                srcPdfDocument1.Save(savePath);
            }
            catch (Exception ex)
            {
                // The original error reaches the user only through this box. The exception thrown
                // afterwards carries just pdfPath1 as its message. A failed merge into pdfPath1
                // leaves that file in place.
                string strMsg = "合并pdf文件出错：" + ex.Message;
                MessageBox.Show(strMsg);
                if (savePath != pdfPath1) File.Delete(savePath);
                throw new Exception(pdfPath1);
            }
        }

        /// <summary>
        /// 判断pdf文件是否损坏
        /// </summary>
        /// <param name="strFilePath">pdf文件路径</param>
        /// <returns>false=文件损坏</returns>
        public static bool IsPdfFileOk(AxPDFReader axPDF, string strFilePath)
        {
            try
            {
                // The reader is closed immediately on both the normal and the exception path. A
                // return value of 1 counts as readable, and any other value or any exception
                // counts as damaged.
                int ret = axPDF.WebOpenLocalFile(strFilePath);
                axPDF.WebClose();
                if (ret == 1)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                axPDF.WebClose();
                return false;
            }
        }
    }
}
