/*
 * Builds the absolute paths the tools use, all anchored at the directory of the running
 * executable. These cover the tb template tree under wwwroot, the tb and zb host trees under
 * wwwrootx, and the XML, XSD and help files beside or below them. Apart from
 * AddTBProjectSummaryXmlPath, which copies a file, and IsFileInUse, which probes one, the methods
 * only join fixed names to that root without touching the disk. The names use backslash
 * separators, so these are Windows paths.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;  //引入Xml命名空间，注意程序集的引用  

namespace ZBTools.BLL
{
    public class FileBLL
    {
        /// <summary>
        /// 获取程序所在目录
        /// </summary>
        /// <returns></returns>
        public static string GetRootPath()
        {
            // Application.ExecutablePath is the full path of the running .exe, so the root is its
            // folder without a trailing separator, for example C:\App for C:\App\app.exe.
            string rootPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            return rootPath;
        }

        /// <summary>
        /// 获取投标文件模板文件夹
        /// </summary>
        /// <returns></returns>
        public static string GetTBTemplateDir()
        {
            // Templates live under wwwroot while the host directories below use wwwrootx, so
            // template and host copies of a page sit in separate trees.
            string tdir = Path.Combine(GetRootPath(), "wwwroot\\kcsj\\tb");
            return tdir;
        }

        /// <summary>
        /// 获取投标宿主程序根目录
        /// </summary>
        /// <returns></returns>
        public static string GetTBDstDir()
        {
            string tdir = Path.Combine(GetRootPath(), "wwwrootx\\kcsj\\tb");
            return tdir;
        }
        /// <summary>
        /// 获取招标宿主程序根目录
        /// </summary>
        /// <returns></returns>
        public static string GetZBDstDir()
        {
            string tdir = Path.Combine(GetRootPath(), "wwwrootx\\kcsj\\zb");
            return tdir;
        }

        /// <summary>
        /// 获取投标模板XML
        /// </summary>
        /// <returns></returns>
        public static string GetTBXmlTemplatePath()
        {
            string filePath = Path.Combine(GetRootPath(), "kcsj_tb.xml");
            return filePath;
        }

        /// <summary>
        /// 获取招标模板XML
        /// </summary>
        /// <returns></returns>
        public static string GetZBXmlTemplatePath()
        {
            string filePath = Path.Combine(GetRootPath(), "kcsj_zb.xml");
            return filePath;
        }

        /// <summary>
        /// ProjectSummary.xml,编辑后生成 kcsj_ZB_ProjectSummary.xml或kcsj_TB_ProjectSummary.xml
        /// </summary>
        /// <returns></returns>
        public static string GetProjectSummaryXmlPath()
        {
            string filePath = Path.Combine(GetRootPath(), "kcsj_ProjectSummary.xml");
            return filePath;
        }

        /// <summary>
        /// 把单位工程信息复制到本地投标项目
        /// </summary>
        public static void AddTBProjectSummaryXmlPath()
        {
            string srcPath = GetProjectSummaryXmlPath();
            string dstPath = GetTBProjectSummaryXmlPath();
            // Copies the shared kcsj_ProjectSummary.xml to the tb-specific name. File.Copy without
            // an overwrite flag throws IOException when kcsj_tb_ProjectSummary.xml already exists
            // and FileNotFoundException when the source is missing, and neither is caught here.
            File.Copy(srcPath, dstPath);
        }

        /// <summary>
        /// 投标模式下的单位工程信息
        /// </summary>
        /// <returns></returns>
        public static string GetTBProjectSummaryXmlPath()
        {
            string filePath = Path.Combine(GetRootPath(), "kcsj_tb_ProjectSummary.xml");
            return filePath;
        }
       
        /// <summary>
        /// 获取Web网络服务设置XML
        /// </summary>
        /// <returns></returns>
        public static string GetTBLocalServicePath()
        {
            string filePath = Path.Combine(GetRootPath(), "webservice_kcsj.xml");
            return filePath;
        }

        /// <summary>
        /// 获取界面模板目录
        /// </summary>
        /// <param name="htmlName"></param>
        /// <returns></returns>
        public static string GetTBTemplateUrlPath(string htmlName)
        {
            string strUrl = Path.Combine(GetTBTemplateDir(), htmlName);

            return strUrl;
        }

        /// <summary>
        /// 投标宿主程序中的界面
        /// </summary>
        /// <param name="htmlName"></param>
        /// <returns></returns>
        public static string GetTBDstUrlPath(string htmlName)
        {
            // Carriage returns, line feeds and tabs are stripped before combining, so "a.html\r\n"
            // maps to "a.html"; spaces are kept.
            htmlName = htmlName.Replace("\r", "");
            htmlName = htmlName.Replace("\n", "");
            htmlName = htmlName.Replace("\t", "");
            string strUrl = Path.Combine(GetTBDstDir(), htmlName);
            return strUrl;
        }

        /// <summary>
        /// 投标宿主程序中的帮助文件
        /// </summary>
        /// <param name="helpName"></param>
        /// <returns></returns>
        public static string GetTBDstHelpPath(string helpName)
        {
            // The name gets a .pdf extension inside the help folder: helpName "x" gives
            // <root>\wwwrootx\kcsj\tb\help\x.pdf.
            string strUrl = Path.Combine(GetTBDstDir(), "help\\"+helpName+".pdf");
            return strUrl;
        }

        /// <summary>
        /// 用于ZBAG下
        /// </summary>
        /// <param name="htmlName"></param>
        /// <returns></returns>
        public static string GetZBDstUrlPath(string htmlName)
        {
            // Unlike GetTBDstUrlPath, htmlName is combined as given, without stripping control
            // characters.
            string strUrl = Path.Combine(GetZBDstDir(), htmlName);
            return strUrl;
        }

        /// <summary>
        /// 招标模式下的单位工程信息
        /// </summary>
        /// <returns></returns>
        public static string GetZBProjectSummaryXmlPath()
        {
            string filePath = Path.Combine(GetRootPath(), "kcsj_zb_ProjectSummary.xml");
            return filePath;
        }

        /// <summary>
        /// 获取投标文件XSD路径
        /// </summary>
        /// <returns></returns>
        public static string GetTBXsdPath()
        {
            string tdir = Path.Combine(GetRootPath(), "南京勘察设计投标文件.xsd");
            return tdir;
        }

        public static bool IsFileInUse(string fileName)
        {
            // Starts as true and is cleared only after the exclusive open succeeds, so any
            // failure, a missing file or denied access included, reports the file as in use.
            bool inUse = true;

            FileStream fs = null;
            try
            {

                // Opening for read with FileShare.None succeeds only when no other handle is open
                // on the file; the stream is closed at once in finally.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);

                inUse = false;

            }

            catch { }

            finally

            {

                if (fs != null)

                    fs.Close();

            }
            return inUse;//true表示正在使用,false没有使用 
        }
    }
}
