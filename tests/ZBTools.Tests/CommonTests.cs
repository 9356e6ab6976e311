/*
 * Tests the static helpers of CommonBLL and FileBLL against real temporary files. The helpers
 * covered are directory listing, zipping with GB2312 entry names, MD5, Base64 and SHA-1 hashing,
 * converting encrypted files to Base64 text, filename cleaning, decimal sums, name/value lookups,
 * folder copying, a text log and file-lock detection. Each test makes its own folders through
 * TestEnv.NewTempDir, so no test depends on another's files. The hashing tests call
 * TestEnv.InsertKey(true) first and take an agent from UsbKeyBLL.GetSignSC(0), which some of the
 * encrypted-file helpers need as an argument.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZBTools.BLL;

namespace ZBTools.Tests
{
    /// <summary>CommonBLL 的压缩、哈希、文件名、求和、取值、复制与日志，FileBLL 的文件占用</summary>
    public class CommonTests
    {
        /// <summary>
        /// BitConverter produces pairs such as "AB-CD"; removing the dashes gives plain uppercase
        /// hex, which is the form the assertions expect from CommonBLL.
        /// </summary>
        private static string Sha1Hex(byte[] data)
        {
            return BitConverter.ToString(SHA1.Create().ComputeHash(data)).Replace("-", "");
        }

        [Fact]
        public void ZipDir_ListsFilesSkipsThumbsAndKeepsChineseNames()
        {
            string dir = TestEnv.NewTempDir();
            Directory.CreateDirectory(Path.Combine(dir, "子目录"));
            File.WriteAllText(Path.Combine(dir, "根.txt"), "a");
            File.WriteAllText(Path.Combine(dir, "子目录", "文件.txt"), "b");
            File.WriteAllText(Path.Combine(dir, "Thumbs.db"), "c");
            // GetFiles must recurse into subfolders and leave out Thumbs.db, and the assertion
            // also fixes the order: the nested file comes before the root file.
            string[] files = CommonBLL.GetFiles(dir);
            Assert.Equal(new[] { Path.Combine(dir, "子目录", "文件.txt"), Path.Combine(dir, "根.txt") }, files);

            string zip = Path.Combine(TestEnv.NewTempDir(), "out.zip");
            // IsZip is checked both ways: it is true for the new archive and false for a plain
            // text file from the listing.
            Assert.True(CommonBLL.zipDir(dir, zip));
            Assert.True(CommonBLL.IsZip(zip));
            Assert.False(CommonBLL.IsZip(files[1]));
            // Entry names are read back with the GB2312 code page so the Chinese names compare
            // equal, and the nested entry uses a forward slash. Sorting by descending length puts
            // the 8-character nested name before the 5-character root name, whatever order the
            // archive stores them in.
            using (var z = new Ionic.Zip.ZipFile(zip, Encoding.GetEncoding("gb2312")))
                Assert.Equal(new[] { "子目录/文件.txt", "根.txt" }, z.Entries.Select(e => e.FileName).OrderByDescending(n => n.Length));
        }

        [Fact]
        public void Hashes_Md5Base64AndSha1OfEncryptedFiles()
        {
            Assert.Equal("E10ADC3949BA59ABBE56E057F20F883E", CommonBLL.StringMD5Value("123456"));
            Assert.Equal("5Lit5paHYQ==", CommonBLL.ToBase64("中文a"));

            TestEnv.InsertKey(true);
            CryptoKitLib.CryptoAgent agent = UsbKeyBLL.GetSignSC(0);
            string dir = TestEnv.NewTempDir();
            byte[] data = Encoding.UTF8.GetBytes("密文内容");
            string base64 = Convert.ToBase64String(data);
            // The encrypted-file helpers hash the Base64 text of the file, not its bytes. The
            // expected value is therefore SHA-1 over the UTF-8 bytes of the Base64 string, and the
            // out value must be that same Base64 text.
            string expected = Sha1Hex(Encoding.UTF8.GetBytes(base64));

            string f1 = Path.Combine(dir, "a.enc");
            File.WriteAllBytes(f1, data);
            Assert.Equal(expected, CommonBLL.GetEncSHA1Hash(f1, out string e1));
            Assert.Equal(base64, e1);
            // Both encrypted variants delete their input file, so it is written again before the
            // second call.
            Assert.False(File.Exists(f1));

            File.WriteAllBytes(f1, data);
            Assert.Equal(expected, CommonBLL.GetEncSHA1HashNew(f1, agent, out string e2));
            Assert.Equal(base64, e2);
            Assert.False(File.Exists(f1));

            string f2 = Path.Combine(dir, "b.pdf");
            File.WriteAllBytes(f2, data);
            // For the .pdf file the expected hash is taken over the raw bytes, unlike the
            // Base64-based hashes above.
            Assert.Equal(Sha1Hex(data), CommonBLL.GetFileSHA1Hash(f2, agent));
        }

        [Fact]
        public void WriteEstring_WritesCryptographAndHashesItsText()
        {
            TestEnv.InsertKey(true);
            string dir = TestEnv.NewTempDir();
            string enc = Path.Combine(dir, "tb.zip.enc");
            // 3 MiB plus 5 is 3,145,733 bytes, which leaves a remainder of 2 when divided by 3, so
            // the Base64 output ends in padding. Seed 1 makes the random data the same on every
            // run.
            byte[] data = new byte[3 * 1024 * 1024 + 5];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(enc, data);
            string xml = Path.Combine(dir, "tb.xml");
            string hash;
            using (var writer = new StreamWriter(xml))
                hash = CommonBLL.WriteEstring(writer, enc, UsbKeyBLL.GetSignSC(0));
            string base64 = Convert.ToBase64String(data);
            // The whole file must be exactly one Cryptograph element, with no newline or other
            // text.
            Assert.Equal("<Cryptograph>" + base64 + "</Cryptograph>", File.ReadAllText(xml));
            Assert.Equal(Sha1Hex(Encoding.UTF8.GetBytes(base64)), hash);
            Assert.False(File.Exists(enc));
            // After the call neither the input nor any e.txt file remains in the folder.
            Assert.False(File.Exists(Path.Combine(dir, "e.txt")));
        }

        [Fact]
        public void NamesSumsAndLookups()
        {
            // The expected results show that space, colon, slash, asterisk and question mark are
            // removed while all other characters keep their order.
            Assert.Equal("abc.pdf", CommonBLL.GetRealFileName("a b:c.pdf"));
            Assert.Equal("第1章设计说明", CommonBLL.GetRealFileName("第1章/设计*说明?"));
            // The empty entry adds nothing, and 0.1 + 0.2 must count as equal to 0.3 despite
            // binary rounding. A non-numeric entry, or an empty target, makes the result false.
            Assert.True(CommonBLL.IsDoubleEqual(new[] { "0.1", "", "0.2" }, "0.3"));
            Assert.False(CommonBLL.IsDoubleEqual(new[] { "1", "x" }, "1"));
            Assert.False(CommonBLL.IsDoubleEqual(new[] { "1" }, ""));
            // For 勘察 the design plan maps to a differently named outline, while the cost list only
            // has its prefix swapped; with 设计 the path comes back unchanged.
            Assert.Equal(@"BiaoShu\勘察纲要.pdf", CommonBLL.getKcPDF(@"BiaoShu\设计方案.pdf", "勘察"));
            Assert.Equal(@"BiaoShu\检测费用清单.pdf", CommonBLL.getKcPDF(@"BiaoShu\设计费用清单.pdf", "检测"));
            Assert.Equal(@"BiaoShu\设计方案.pdf", CommonBLL.getKcPDF(@"BiaoShu\设计方案.pdf", "设计"));
            // values has fewer items than names. Both a name with no matching value and an unknown
            // name give an empty string instead of throwing.
            var names = new ArrayList { "项目名称", "标段编号" };
            var values = new ArrayList { "某项目" };
            Assert.Equal("某项目", CommonBLL.GetValue(names, values, "项目名称"));
            Assert.Equal("", CommonBLL.GetValue(names, values, "标段编号"));
            Assert.Equal("", CommonBLL.GetValue(names, values, "没有"));
        }

        [Fact]
        public void CopyFolderTo_AndWriteTxtLog()
        {
            string src = TestEnv.NewTempDir();
            Directory.CreateDirectory(Path.Combine(src, "下级"));
            File.WriteAllText(Path.Combine(src, "下级", "x.txt"), "x");
            string dst = Path.Combine(TestEnv.NewTempDir(), "目标");
            CommonBLL.CopyFolderTo(src, dst);
            Assert.Equal("x", File.ReadAllText(Path.Combine(dst, "下级", "x.txt")));
            // A second copy onto the same destination throws IOException, so existing files are
            // not overwritten.
            Assert.Throws<IOException>(() => CommonBLL.CopyFolderTo(src, dst));

            string log = Path.Combine(dst, "log.txt");
            File.WriteAllText(log, "old");
            // WriteTxtLog replaces the old content and writes one line per pair, joining each name
            // and its value with four dashes.
            CommonBLL.WriteTxtLog(log, new ArrayList { "名称", "值" }, new ArrayList { "A", "B" });
            Assert.Equal(new[] { "名称----A", "值----B" }, File.ReadAllLines(log));
        }

        [Fact]
        public void IsFileInUse_WhileOpenMissingAndClosed()
        {
            string file = Path.Combine(TestEnv.NewTempDir(), "a.pdf");
            File.WriteAllText(file, "x");
            // FileShare.None blocks every other open, so IsFileInUse reports true. After the
            // stream is disposed it reports false, and a path that does not exist also reports
            // true.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.True(FileBLL.IsFileInUse(file));
            Assert.False(FileBLL.IsFileInUse(file));
            Assert.True(FileBLL.IsFileInUse(file + ".missing"));
        }
    }
}
