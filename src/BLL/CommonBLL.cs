/*
 * Static helpers for a Windows desktop tool: a hardware-derived machine key read through WMI,
 * Base64 encoding and hashing of encrypted files (some through a CryptoKitLib CryptoAgent),
 * zipping and unzipping with DotNetZip or a bundled 7z.exe, file-type registration in the
 * registry, and lookups over parallel name/value ArrayLists. The class keeps no state. Methods
 * stand alone except where one calls another: zipDir passes GetFiles output to zipFile, zipFile
 * names entries through GetRelateDir, and IsOcxVersionEqual reads an ini file through ReadIniData
 * and the kernel32 import. GetEncSHA1Hash, GetEncSHA1HashNew and WriteEstring delete their input
 * file after reading it, so callers must not reuse that path afterward.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Runtime.InteropServices;
using iTextSharp.text.pdf;
using System.IO;
using System.Windows.Forms;
using ZBTools.Common;
using Ionic.Zip;
using System.Management;
using ZBTools.Model;
using Aspose.Words;
using Aspose.Words.Saving;
using System.Data;
using System.Xml.XPath;
using System.Net;
using System.Web.Services.Description;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Web.Services.Protocols;
using System.Web;
using CryptoKitLib;
using System.Diagnostics;
using Microsoft.Win32;

namespace ZBTools.BLL
{
    public class CommonBLL
    {
        /// <summary>
        /// Values are explicit: 错误类型 is -1 and the other two members are 0 and 1, so an integer
        /// stored elsewhere casts straight back to the matching member.
        /// </summary>
        public enum KeyType
        {
            错误类型 = -1,
            CA锁 = 0,
            电子营业执照 = 1,
        }

        /// <summary>
        /// Win32 ini reader used by ReadIniData; it copies the value, or the default when the key
        /// is absent, into the caller's StringBuilder, truncated to the given size.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// 获取机器标识码
        /// </summary>
        /// <returns></returns>
        public static string getMachineKey()
        {
            // Builds "mac@disk@cpu" from three independent WMI queries. Each part stays empty when
            // its query fails, so the separators are always present, e.g. "@@" when nothing could
            // be read.
            string mac = "";

            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");
            if (null != query)
            {
                try
                {
                    ManagementObjectCollection queryCollection = query.Get();
                    if (null != queryCollection)
                    {
                        foreach (ManagementObject mo in queryCollection)
                        {
                            // Only the first adapter with IP enabled is used. WMI's boolean prints
                            // as "True", which is what the string compare relies on.
                            if (mo["IPEnabled"].ToString() == "True")
                            {
                                mac = mo["MacAddress"].ToString();
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("MacAddress出错：" + e.Message);
                }
            }
            if (mac != "")
            {
                // A MAC such as "AA:BB:CC:DD:EE:FF" becomes "AA-BB-CC-DD-EE-FF".
                mac = mac.Replace(':', '-');
            }

            string hshard = "";

            try
            {
                ManagementObjectSearcher deviceIdQuery = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                if (null != deviceIdQuery)
                {
                    ManagementObjectCollection deviceIdQueryCollection = deviceIdQuery.Get();
                    if (null != deviceIdQueryCollection)
                    {
                        // Only the first disk returned is read, because of the break below. Its
                        // Signature is preferred, then SerialNumber, then DeviceID.
                        foreach (ManagementObject mo in deviceIdQueryCollection)
                        {
                            object o = mo.GetPropertyValue("Signature");
                            if (o != null)
                            {
                                hshard = mo.GetPropertyValue("Signature").ToString();
                            }
                            else
                            {
                                o = mo.GetPropertyValue("SerialNumber");
                                if (o != null)
                                {
                                    hshard = mo.GetPropertyValue("SerialNumber").ToString();
                                }
                                else
                                {
                                    hshard = mo.GetPropertyValue("DeviceID").ToString();
                                }
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("硬盘地址出错：" + e.Message);
            }

            string cpuId = "";

            try
            {
                ManagementClass cn = new ManagementClass("Win32_Processor");
                if (null != cn)
                {
                    ManagementObjectCollection cnCollection = cn.GetInstances();
                    if (null != cnCollection)
                    {
                        // Only the first processor's ProcessorId is taken, so on multi-socket
                        // machines the result depends on WMI enumeration order.
                        foreach (ManagementObject mo in cnCollection)
                        {
                            cpuId = mo.Properties["ProcessorId"].Value.ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("获取CPU出错：" + e.Message);
            }

            return mac + "@" + hshard + "@" + cpuId;
        }

        public static string ToBase64(string srcContent)
        {
            // Encodes the text as UTF-8 before Base64, e.g. "ab" becomes "YWI=".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(srcContent));
        }

        public static string GetEncSHA1Hash(string encFilePath, out string e)
        {
            // Reads the whole encrypted file into memory, deletes it, then hashes the UTF-8 bytes
            // of its Base64 text rather than the raw bytes. That Base64 text is also returned
            // through e for the caller to embed.
            FileStream srcFileStream = new FileStream(encFilePath, FileMode.Open);
            // Convert.ToInt32 throws OverflowException for files of 2 GB or more, before anything
            // is deleted.
            int fileLen = Convert.ToInt32(srcFileStream.Length);
            byte[] secretFileContent = new byte[fileLen];
            srcFileStream.Read(secretFileContent, 0, fileLen);
            srcFileStream.Flush();
            srcFileStream.Close();

            File.Delete(encFilePath);

            //计算加密内容的hash码
            e = Convert.ToBase64String(secretFileContent);
            secretFileContent = Encoding.UTF8.GetBytes(e);
            SHA1 hash = SHA1.Create();
            byte[] resultHash = hash.ComputeHash(secretFileContent);
            // BitConverter gives "AB-01-..." style output; removing dashes leaves uppercase hex,
            // e.g. bytes AB 01 become "AB01".
            string strHash = BitConverter.ToString(resultHash).Replace("-", "");
            return strHash;
        }

        /// <summary>
        /// Same flow as GetEncSHA1Hash, except the CryptoAgent hashes the Base64 string. Here the
        /// file is deleted only after the hash call returns, so a throwing agent leaves the file in
        /// place.
        /// </summary>
        public static string GetEncSHA1HashNew(string encFilePath, CryptoKitLib.CryptoAgent Sc, out string e)
        {
            FileStream srcFileStream = new FileStream(encFilePath, FileMode.Open);
            int fileLen = Convert.ToInt32(srcFileStream.Length);
            byte[] secretFileContent = new byte[fileLen];
            srcFileStream.Read(secretFileContent, 0, fileLen);
            srcFileStream.Flush();
            srcFileStream.Close();


            e = Convert.ToBase64String(secretFileContent);

            string hashg = Sc.CalculateDataHash(e);

            File.Delete(encFilePath);

            return hashg;
        }

        /// <summary>
        /// Delegates entirely to the agent; despite the name, the algorithm is whatever
        /// CryptoAgent.CalculateFileHash uses.
        /// </summary>
        public static string GetFileSHA1Hash(string strFilePath, CryptoKitLib.CryptoAgent Sc)
        {
            string hashg = Sc.CalculateFileHash(strFilePath);
            return hashg;
        }

        /// <summary>
        /// 通过名称获取数组下标
        /// </summary>
        /// <param name="arrName"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int GetIndex(ArrayList arrName, string name)
        {
            // Returns the first position whose element's ToString equals name exactly
            // (case-sensitive), or -1 when there is none or the list is empty.
            int index = -1;
            for (int i = 0; i < arrName.Count; i++)
            {
                if (arrName[i].ToString() == name)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// 通过名称获取数组值
        /// </summary>
        /// <param name="arrName"></param>
        /// <param name="arrValue"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetValue(ArrayList arrName, ArrayList arrValue, string name)
        {
            // Looks the name up in arrName and reads the same position in arrValue. It returns ""
            // when the name is missing or arrValue is shorter than that position.
            string value = "";
            int i = GetIndex(arrName, name);
            if (i > -1 && i < arrValue.Count)
            {
                value = arrValue[i].ToString();
            }
            return value;
        }

        /// <summary>
        /// 字符串算MD5值
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string StringMD5Value(string str)
        {
            // Produces 32 uppercase hex characters from the UTF-8 bytes of str.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] b = Encoding.UTF8.GetBytes(str);
            byte[] h = md5.ComputeHash(b);
            md5.Clear();

            //字节类型数组转换为字符串
            string hStr = "";
            for (int i = 0; i < h.Length; i++)
            {
                // ToString("X") drops leading zeros, so 0x0A prints "A" and PadLeft restores "0A";
                // without it the digest would have variable length.
                hStr += h[i].ToString("X").PadLeft(2, '0');
            }
            return hStr;
        }

        #region  压缩解压文件
        /// <summary>
        /// 解压zip文件到指定目录
        /// </summary>
        /// <param name="srcFile">源文件</param>
        /// <param name="strDest">目标文件</param>
        private static bool unZipFile(string srcFile,string strDest)
        {
            // Returns false only when the archive is missing. Extraction errors surface as
            // exceptions, and the true result is reached only after every entry was processed.
            if (!File.Exists(srcFile)) return false;

            Directory.CreateDirectory(strDest);

            // Entry names are decoded as GB2312 so Chinese file names from archives made with that
            // code page come out readable.
            using (ZipFile zf = new ZipFile(srcFile, Encoding.GetEncoding("gb2312")))
            {
                string destRoot = Path.GetFullPath(strDest);
                // The trailing separator makes the prefix test exact: "C:\out\" does not match
                // "C:\output\x.txt" the way "C:\out" would.
                if (!destRoot.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    destRoot += Path.DirectorySeparatorChar;

                foreach (ZipEntry entry in zf)
                {
                    string targetPath = Path.GetFullPath(Path.Combine(destRoot, entry.FileName));
                    // Any entry whose resolved path lies outside the destination folder, such as
                    // one named "..\x.txt", is skipped instead of extracted.
                    if (!targetPath.StartsWith(destRoot, StringComparison.OrdinalIgnoreCase))
                        continue;
                    entry.Extract(strDest, ExtractExistingFileAction.OverwriteSilently);
                }
            }

            return true;
     
        }

        /// <summary>
        /// 解压zip文件到指定目录
        /// </summary>
        /// <param name="srcFile">源文件</param>
        /// <param name="strDest">目标文件</param>
        public static bool unZipFileBy7Z(string srcFile, string strDest)
        {
            // Runs bundled 7z.exe from FileBLL.GetRootPath() to extract into strDest, creating
            // that folder first; the source is only checked for existence.
            if (!File.Exists(srcFile)) return false;

            Directory.CreateDirectory(strDest);
          
            ProcessStartInfo start   =   new ProcessStartInfo(); 
            Process process = new Process();


            string sourceDir = strDest;

            string fileUrl = System.IO.Path.Combine(FileBLL.GetRootPath(), "7z.exe");
            try
            {
                // "-y" answers every prompt with yes, so existing files are overwritten. The
                // method returns false when 7z cannot start or exits with an error.
                string parameter = string.Format(" x \"{0}\" -o\"{1}\" -y", srcFile, sourceDir);
                start.FileName = fileUrl;
                start.Arguments = parameter;
                start.WindowStyle = ProcessWindowStyle.Hidden;
                // 7z runs with the destination as its working directory.
                start.WorkingDirectory = sourceDir;

                process.StartInfo = start;
                process.Start();
                process.WaitForExit();
                if (process.ExitCode != 0) return false;

            }
            catch (System.Exception )
            {  
                return false;
            }
            finally
            { 
                process.Dispose(); 
                process.Close();
            }  
              
            return true;          
        }

        /// <summary>
        /// 压缩文件夹中的文件
        /// </summary>
        /// <param name="strDir">源文件夹</param>
        /// <param name="strZipName">目标压缩文件</param>
        public static bool zipDir(string strDir, string strZipName)
        {
            // Collects all files under strDir recursively and stores each relative to strDir, so
            // the archive does not contain strDir itself as a top-level folder.
            return zipFile(GetFiles(strDir), strDir, strZipName);
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="ArrFile">文件集合</param>
        /// <param name="strRootDir">文件所在文件夹</param>
        /// <param name="strZipName">压缩文件路径</param>
        /// <returns></returns>
        public static bool zipFile(ArrayList ArrFile, string strRootDir, string strZipName)
        {
            // ToArray(typeof(string)) throws InvalidCastException if any element is not a string.
            return zipFile((string[])ArrFile.ToArray(typeof(string)), strRootDir, strZipName);
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="strArrFile">文件集合</param>
        /// <param name="strRootDir">文件所在文件夹</param>
        /// <param name="strZipName">压缩文件路径</param>
        /// <returns></returns>
        public static bool zipFile(string[] strArrFile, string strRootDir, string strZipName)
        {
            // Entry names are written as GB2312, matching the encoding unZipFile reads with.
            // Returns true once Save completes; failures surface as exceptions.
            using (ZipFile z = new ZipFile(Encoding.GetEncoding("GB2312")))
            {
                foreach(string file in strArrFile)
                   z.AddFile(file, GetRelateDir(file, strRootDir));
                z.Save(strZipName);
            }
            return true;
        }

        /// <summary>
        /// Gives the folder a file sits in, relative to strRoot: "C:\a\sub\x.txt" with root "C:\a"
        /// yields "\sub", and a file directly in "C:\a" yields "". The file's directory must start
        /// with strRoot, or Substring gives a wrong or failing result.
        /// </summary>
        private static string GetRelateDir(string strFull, string strRoot)
        {
            string strRealDir = Path.GetDirectoryName(strFull);//获取文件夹名
            if (0 == strRealDir.CompareTo(strRoot)) return string.Empty;//根目录路径为空
            return strRealDir.Substring(strRoot.Length);//不包括文件夹名的文件路径
        }

        #endregion

        /// <summary>
        /// Depth-first listing: files from subfolders come before the folder's own files. ".svn"
        /// folders and Thumbs.db or _desktop.ini files (any case) are left out. A missing folder
        /// gives an empty array.
        /// </summary>
        public static string[] GetFiles(string strDir)
        {
            ArrayList aFiles = new ArrayList();

            if (Directory.Exists(strDir))
            {
                //首先获取目录中的所有文件夹
                string[] strDirs = Directory.GetDirectories(strDir);
                foreach (string dir in strDirs)
                {
                    //过滤.和..
                    if (dir.CompareTo(".") == 0 ||
                        dir.CompareTo("..") == 0 ||
                        0 == Path.GetFileName(dir).CompareTo(".svn"))
                        continue;
                    string[] strFilesSub = GetFiles(dir);
                    // Directory.GetDirectories returns full paths, so dir is never empty here and
                    // every subfolder's files are added.
                    if (dir.Length > 0) aFiles.AddRange(strFilesSub);
                }
                //然后获取文件
                string[] strFiles = Directory.GetFiles(strDir);
                foreach (string file in strFiles)
                {
                    FileInfo f = new FileInfo(file);
                    string strName = f.Name;
                    if (0 == string.Compare(strName, "Thumbs.db", true)) continue;
                    if (0 == string.Compare(strName, "_desktop.ini", true)) continue;
                    aFiles.Add(file);
                }
            }

            return (string[])aFiles.ToArray(typeof(string));
        }

        //注册APP
        public static void WriteApp()
        {
            // Registration runs once per marker file: after a fixed cutoff date, an existing
            // marker makes the method return at once. Deleting the marker forces a rerun.
            string regFile = Path.Combine(Application.StartupPath, "yzf.txt");
            if(File.Exists(regFile) && DateTime.Now> new DateTime(2018, 12, 20))
                return;

            //ZBTools.exe的路径
            string strStartUpPath = Path.Combine(Application.StartupPath, "ZBTools.exe");
            string strStartUpPathIcon = Path.Combine(Application.StartupPath, "YJZF.ico");
            

            string pathTools = Path.Combine(Application.StartupPath, "ZBTools.exe");
            string pathToolsIcon = Path.Combine(Application.StartupPath, "YJZF.ico");

            string pathToolsTb = Path.Combine(Application.StartupPath, "MireRia.exe");
            string pathToolsIconTb = Path.Combine(Application.StartupPath, "YDTF.ico");

            //  全局文件类型注册表部
            RegistryKey Software = Registry.ClassesRoot;
            // Each ProgID gets an Open command that passes the double-clicked file as the quoted
            // %1 argument, plus a DefaultIcon. The two ZBTools IDs open ZBTools.exe and the two
            // TBTools IDs open MireRia.exe.
            RegistryKey filetype = Software.CreateSubKey("YD_ZBTools.YJZF");
            filetype.CreateSubKey("Shell").CreateSubKey("Open").CreateSubKey("Command").SetValue("",
                "\"" + strStartUpPath + "\" \"%1\"");
            filetype.CreateSubKey("DefaultIcon").SetValue("", strStartUpPathIcon);

            RegistryKey filetype1 = Software.CreateSubKey("YD_ZBTools.YJCF");
            filetype1.CreateSubKey("Shell").CreateSubKey("Open").CreateSubKey("Command").SetValue("",
                "\"" + strStartUpPath + "\" \"%1\"");
            filetype1.CreateSubKey("DefaultIcon").SetValue("", pathToolsIcon);

            RegistryKey filetype2 = Software.CreateSubKey("YD_TBTools.YDTF");
            filetype2.CreateSubKey("Shell").CreateSubKey("Open").CreateSubKey("Command").SetValue("",
                "\"" + pathToolsTb + "\" \"%1\"");
            filetype2.CreateSubKey("DefaultIcon").SetValue("", pathToolsIconTb);

            RegistryKey filetype3 = Software.CreateSubKey("YD_TBTools.nKSNTF");
            filetype3.CreateSubKey("Shell").CreateSubKey("Open").CreateSubKey("Command").SetValue("",
                "\"" + pathToolsTb + "\" \"%1\"",
                RegistryValueKind.ExpandString);
            filetype3.CreateSubKey("DefaultIcon").SetValue("", Path.Combine(Application.StartupPath, "KSNTF.ico"));

            //创建文件关联表，让系统知道打开该类型的程
            RegistryKey ASSOCIATE = Software.CreateSubKey(".YJZF");
            ASSOCIATE.CreateSubKey("OpenWithProgids").SetValue("YD_ZBTools.YJZF", "");

            RegistryKey ASSOCIATE1 = Software.CreateSubKey(".YJCF");
            ASSOCIATE1.CreateSubKey("OpenWithProgids").SetValue("YD_ZBTools.YJCF", "");

            RegistryKey ASSOCIATE2 = Software.CreateSubKey(".YDTF");
            ASSOCIATE2.CreateSubKey("OpenWithProgids").SetValue("YD_TBTools.YDTF", "");

            RegistryKey ASSOCIATE3 = Software.CreateSubKey(".nKSNTF");
            ASSOCIATE3.CreateSubKey("OpenWithProgids").SetValue("YD_TBTools.nKSNTF", "");

            //系统关联
            WinAPI.SHChangeNotify(WinAPI.HChangeNotifyEventID.SHCNE_ASSOCCHANGED, WinAPI.HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);

            // The marker is written last, so a failure in any registry step leaves no marker and
            // registration is tried again next time. Its text records the time and invites the
            // user to delete it to re-register.
            File.WriteAllText(regFile, string.Format("--------    {0}      ---------\r\n\r\n删除本文件，重新注册文件类型，双击直接打开招投标文件。", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));

        }

        public static SMTPSettingsModel GetDefaultSMTPSettingsModel()
        {
            // Returns a new model filled with fixed host, account, password and port 25 each time,
            // so callers may modify it freely.
            return new SMTPSettingsModel()
            {
                Host = "smtp.qq.com",
                Account = "sender@mail.example",
                Password = "YOUR_SMTP_PASSWORD",
                Port = 25
            };
        }

        public static bool IsDoubleEqual(string[] arrValue, string compareValue)
        {
            // Sums every non-empty entry and compares the total with compareValue within an
            // absolute tolerance of 0.000001. Example: {"1.5", "", "2.25"} against "3.75" gives
            // 3.75 versus 3.75, so true.
            if (compareValue == "")
                return false;
            try
            {
                double dblSum = 0;
                foreach (string val in arrValue)
                {
                    if (val == "")
                        continue;
                    dblSum += Convert.ToDouble(val);
                }
                double compareVal = 0;
                bool istryParseSuccess = double.TryParse(compareValue, out compareVal);
                // An unparsable compareValue, including null, makes the result false whatever the
                // sum.
                bool isequal = istryParseSuccess && Math.Abs(dblSum - compareVal) < 0.000001;
                return isequal;
            }
            catch
            {
                return false;
            }
        }

        #region Downloader
        /// <summary>
        /// Reports the outcome as a string, either the literal "Succefull" or "Error:" followed by
        /// the exception message, so callers must compare against exactly those forms.
        /// </summary>
        public static string Download(string URL, string filePath)
        {
            WebClient wc = new WebClient();
            try
            {
                wc.DownloadFile(URL, filePath);
                return "Succefull";
            }
            catch (Exception e)
            {
                return "Error:" + e.Message;
            }
        }
        #endregion

        #region 判断ocx版本号是否等于协同办公上的最新的版本号
        /// <summary>
        /// 获得服务方系统目录
        /// </summary>
        /// <returns></returns>
        private static string GetWinDir()
        {
            // Returns the windir environment variable; if it is unset the result is null and
            // Path.Combine in IsOcxVersionEqual throws, which its catch turns into false.
            string winDir = Environment.GetEnvironmentVariable("windir");
            return winDir;
        }

        private static string ReadIniData(string Section, string Key, string NoText, string iniFilePath)
        {
            // Returns String.Empty for a missing file but NoText for a missing key in an existing
            // file. Values longer than the 1024-character buffer come back truncated.
            if (File.Exists(iniFilePath))
            {
                StringBuilder temp = new StringBuilder(1024);
                GetPrivateProfileString(Section, Key, NoText, temp, 1024, iniFilePath);
                return temp.ToString();

            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// 判断ocx版本号是否等于协同办公上的最新的版本号
        /// </summary>
        /// <param name="verison"></param>
        /// <returns></returns>
        public static bool IsOcxVersionEqual(string verison)
        {
            try
            {
                // Looks for NjEptFileVersion.ini under the Windows System32 folder and reads
                // ServerSetting/OcxVersion from it.
                string path = System.IO.Path.Combine(GetWinDir(), "System32\\NjEptFileVersion.ini");
                string staticVerison = ReadIniData("ServerSetting", "OcxVersion", "", path);
                if (string.IsNullOrEmpty(staticVerison))
                {
                    return false;
                }
                else if (staticVerison == verison)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }



        }

        /// <summary>
        /// Copies files first, then recurses into each subfolder. FileInfo.CopyTo is called without
        /// overwrite, so any file already present in the target throws IOException and stops the
        /// copy partway.
        /// </summary>
        public static void CopyFolderTo(string directorySource, string directoryTarget)
        {
            if (!Directory.Exists(directoryTarget))
            {
                Directory.CreateDirectory(directoryTarget);
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(directorySource);
            FileInfo[] files = directoryInfo.GetFiles();
            foreach (FileInfo file in files)
            {
                file.CopyTo(Path.Combine(directoryTarget, file.Name));

            }

            DirectoryInfo[] directories = directoryInfo.GetDirectories();

            foreach (DirectoryInfo directory in directories)
            {

                CopyFolderTo(Path.Combine(directorySource, directory.Name), Path.Combine(directoryTarget, directory.Name));

            }
        }
        #endregion


        /// <summary>
        /// Runs bundled 7z.exe to build a zip of everything under srcDir. It returns false when
        /// srcDir is missing, 7z cannot start, or 7z exits with a nonzero code.
        /// </summary>
        public static bool zipDirBy7Z(string srcDir, string destFile, int nCompression)
        {

            if (!System.IO.Directory.Exists(srcDir))
                return false;

            //先去掉
            if (System.IO.File.Exists(destFile))
                System.IO.File.Delete(destFile);


            ProcessStartInfo start = new ProcessStartInfo();
            Process process = new Process();


            string sourceDir = srcDir;
            string zipFile = destFile;

            string fileUrl = System.IO.Path.Combine(FileBLL.GetRootPath(), "7z.exe");
            try
            {
                // "-tzip" forces zip format and "\*" with "-r" takes the folder's contents
                // recursively without the folder name itself. "-mx" takes the compression level,
                // e.g. nCompression 9 gives "-mx9".
                string parameter = string.Format(" a -tzip \"{0}\" \"{1}\\*\" -r -mx{2}", zipFile, sourceDir, nCompression);
                start.FileName = fileUrl;
                start.Arguments = parameter;
                start.WindowStyle = ProcessWindowStyle.Hidden;
                start.WorkingDirectory = sourceDir;

                process.StartInfo = start;
                process.Start();
                process.WaitForExit();
                if (process.ExitCode != 0) return false;

            }
            catch (System.Exception )
            {  
                return false;
            }
            finally
            {            
                // 关闭进程资源。
                process.Dispose(); 
                process.Close();
            }

            return true;

        }

        /// <summary>
        /// 判断UAC是否开启。UAC开启返回true 关闭返回false
        /// </summary>
        /// <returns></returns>
        public static bool IsUacOpen()
        {
            // Reads ConsentPromptBehaviorAdmin from the HKLM Policies\System key and reports true
            // for any nonzero value. A missing key or value ends in the catch and yields false, as
            // does a value that is not an int.
            bool returnValue = false;
            try
            {
                object enableLUA = Registry.LocalMachine.OpenSubKey(@"SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("Policies").OpenSubKey("System").GetValue("ConsentPromptBehaviorAdmin");
                if ((int)enableLUA != 0)
                {
                    returnValue = true;

                }
            }
            catch
            {
            }
            return returnValue;
        }

        #region 判断文件格式是不是Zip压缩格式
        /// <summary>
        /// Checks the two-byte zip signature, ASCII "PK", at the start of the file. Files shorter
        /// than two bytes return false, and a missing file throws from File.OpenRead.
        /// </summary>
        public static bool IsZip(string strFile)
        {
            FileStream oFile = File.OpenRead(strFile);
            if (null == oFile) return false;//打开文件失败

            //read magic
            bool bZip = false;
            byte[] buf = new byte[2];
            int n = oFile.Read(buf, 0, 2);
            if (2 == n)
            {
                if (0x50 == buf[0] && 0x4b == buf[1]) bZip = true;//判断是不是zip文件标志
            }
            oFile.Close();

            return bZip;
        }
        #endregion

        /// <summary>
        /// Swaps the two design-template PDF paths for their survey or testing counterparts. For
        /// template "勘察", "BiaoShu\设计方案.pdf" becomes "BiaoShu\勘察纲要.pdf"; any other path or template
        /// name is returned unchanged.
        /// </summary>
        public static string getKcPDF(string strPdf, string templateName)
        {
            string strRet = strPdf;
            if (templateName == "勘察")
            {
                if (strPdf == @"BiaoShu\设计费用清单.pdf")
                {
                    strRet = @"BiaoShu\勘察费用清单.pdf";
                }
                if (strPdf == @"BiaoShu\设计方案.pdf")
                {
                    strRet = @"BiaoShu\勘察纲要.pdf";
                }   
            }
            if (templateName == "检测")
            {
                if (strPdf == @"BiaoShu\设计费用清单.pdf")
                {
                    strRet = @"BiaoShu\检测费用清单.pdf";
                }
                if (strPdf == @"BiaoShu\设计方案.pdf")
                {
                    strRet = @"BiaoShu\检测纲要.pdf";
                }
            }
            return strRet;
        }

        /// <summary>
        /// Streams the encrypted file as Base64 into a Cryptograph element of the caller's writer
        /// and mirrors the same text to e.txt beside the file. It then returns the agent's hash of
        /// e.txt and deletes both files. The caller keeps ownership of fsTbFile and must close it.
        /// </summary>
        public static string WriteEstring(StreamWriter fsTbFile, string encFilePath, CryptoKitLib.CryptoAgent Sc)
        {
            //计算e节点的Hash
            string eFilePath = System.IO.Path.GetDirectoryName(encFilePath) + @"\e.txt";
            if (System.IO.File.Exists(eFilePath))
                System.IO.File.Delete(eFilePath);
            StreamWriter swE = new StreamWriter(eFilePath, true);

            FileStream fsRead = new FileStream(encFilePath, FileMode.Open, FileAccess.Read);

            //5M以下稳定
            int BufferLength = 3 * 1024 * 1024;
            byte[] buffer = new byte[BufferLength];
            int readLength = 0;

            // The opening tag must be written before the loop and the closing tag after it, so the
            // Base64 stream sits entirely inside one element.
            fsTbFile.Write("<Cryptograph>");

            string enstr;

            while ((readLength = fsRead.Read(buffer, 0, buffer.Length)) > 0)
            {
                GC.Collect();

                enstr = Convert.ToBase64String(buffer, 0, readLength);

                swE.Write(enstr);
                swE.Flush();

                fsTbFile.Write(enstr);
                fsTbFile.Flush();

                enstr = null;
            }

            fsTbFile.Write("</Cryptograph>");

            fsRead.Close();
            fsRead.Dispose();

            swE.Close();
            swE.Dispose();



            //hash
            string strSHA = Sc.CalculateFileHash(eFilePath);

            File.Delete(encFilePath);
            File.Delete(eFilePath);

            buffer = null;
            GC.Collect();

            return strSHA;

        }


        public static string GetRealFileName(string fileName)
        {
            // Removes each listed entry as a whole substring, in order, e.g. "a b#c?.txt" becomes
            // "abc.txt". Multi-character entries such as @"\ddd" are removed only as those literal
            // sequences.
            string[] strarr = new string[] 
             { "\\", "/", ":", "*", "?", "\"", "<", ">", "|", " ", "#", "%", "+", "\a", "\b", "\f", "\n", "\r", "\t", "\v", "'", @"\?", "\0", @"\ddd", @"\xhh" };

            //替换并去除空格
            foreach (string s in strarr)
            {
                fileName = fileName.Replace(s, "");
            }

            return fileName;
        }

        /// <summary>
        /// Recreates the log file and writes one "name----value" line per name, e.g. "A----1".
        /// ArrZbValue needs at least as many items as ArrZbName, or the loop throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void WriteTxtLog(string logFilePath, ArrayList ArrZbName, ArrayList ArrZbValue)
        {
            if (File.Exists(logFilePath))
            {
                File.Delete(logFilePath);
            }
            FileStream aFile = File.Create(logFilePath);
            StreamWriter streamWriter = new StreamWriter(aFile);
            for (int i = 0; i < ArrZbName.Count; i++)
            {
                streamWriter.WriteLine(ArrZbName[i].ToString() + "----" + ArrZbValue[i].ToString());
            }
            // The writer is closed before the stream so its buffered text is flushed into the file
            // first.
            streamWriter.Close();
            aFile.Close();
            streamWriter.Dispose();
            aFile.Dispose();
        }
    }

    
}
