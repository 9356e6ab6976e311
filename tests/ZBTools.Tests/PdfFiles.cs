/*
 * Builds small PDFs for the tests with iTextSharp and reads results back from them. Create writes
 * one short paragraph per page, and CreateWithNamedOutline adds bookmarks that point at named
 * destinations instead of page numbers. Sign appends a visible self-signed signature using a
 * certificate and a PEM key taken from a key directory. Pages and Bookmarks reopen a file after
 * PDFHelper has changed it. Bookmarks flattens the outline tree into "title→page" strings so tests
 * can compare it with a string array.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.util;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace ZBTools.Tests
{
    /// <summary>测试用 PDF 的制作（含签章）与读回</summary>
    internal static class PdfFiles
    {
        /// <summary>每页一行文字 prefix+页号</summary>
        public static string Create(string path, string prefix, int pages)
        {
            var document = new Document(PageSize.A4);
            // FileMode.Create overwrites any file already at the path, so a test can reuse a name.
            using (var fs = new FileStream(path, FileMode.Create))
            {
                PdfWriter.GetInstance(document, fs);
                document.Open();
                for (int i = 1; i <= pages; i++)
                {
                    // A new page starts only between paragraphs, so the page count equals pages.
                    if (i > 1) document.NewPage();
                    // With prefix "A" and pages 3 the pages read "A1", "A2" and "A3". The tests
                    // search for these strings to check where pages ended up.
                    document.Add(new Paragraph(prefix + i));
                }
                // The document must be closed inside the using block so the writer finishes the
                // PDF before the stream is disposed.
                document.Close();
            }
            return path;
        }

        /// <summary>每个标题一页，书签经命名目标跳到该页</summary>
        public static string CreateWithNamedOutline(string path, params string[] titles)
        {
            var document = new Document(PageSize.A4);
            using (var fs = new FileStream(path, FileMode.Create))
            {
                PdfWriter writer = PdfWriter.GetInstance(document, fs);
                document.Open();
                for (int i = 0; i < titles.Length; i++)
                {
                    if (i > 0) document.NewPage();
                    // Each page's text carries a local destination named "dest0", "dest1" and so
                    // on, matching its index in titles.
                    document.Add(new Paragraph(new Chunk("Page" + (i + 1)).SetLocalDestination("dest" + i)));
                    // The bookmark goes under the root outline and jumps by destination name
                    // rather than by page number.
                    new PdfOutline(writer.DirectContent.RootOutline, PdfAction.GotoLocalPage("dest" + i, false), titles[i]);
                }
                document.Close();
            }
            return path;
        }

        /// <summary>用替身锁的签名证书在 PDF 上追加一个签章</summary>
        public static void Sign(string path, string keyDir)
        {
            var cert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(File.ReadAllBytes(Path.Combine(keyDir, "CA锁", "sign.crt")));
            object key;
            using (var reader = new StreamReader(Path.Combine(keyDir, "CA锁", "sign.key")))
                key = new Org.BouncyCastle.OpenSsl.PemReader(reader).ReadObject();
            var privateKey = key is Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair pair ? pair.Private : (Org.BouncyCastle.Crypto.ICipherParameters)key;
            // The whole file is read into memory first, because the output stream below reopens
            // the same path with FileMode.Create and truncates it.
            byte[] input = File.ReadAllBytes(path);
            using (var output = new FileStream(path, FileMode.Create))
            {
                // Append mode adds the signature as an incremental update, so earlier signatures
                // remain. Signing twice therefore leaves two signatures.
                PdfStamper stamper = PdfStamper.CreateSignature(new PdfReader(input), output, '\0', null, true);
                PdfSignatureAppearance appearance = stamper.SignatureAppearance;
                appearance.SetCrypto(privateKey, new[] { cert }, null, PdfSignatureAppearance.SelfSigned);
                // The signature box is drawn on page 1. Passing a null field name lets iTextSharp
                // name the field itself.
                appearance.SetVisibleSignature(new Rectangle(100, 100, 200, 150), 1, null);
                stamper.Close();
            }
        }

        public static int Pages(string path)
        {
            return new PdfReader(path).NumberOfPages;
        }

        /// <summary>书签：标题→页号，下级以“上级/下级”表示</summary>
        public static List<string> Bookmarks(string path)
        {
            var result = new List<string>();
            // Walk accepts null, which covers a file that has no outline.
            Walk(SimpleBookmark.GetBookmark(new PdfReader(path)), "", result);
            return result;
        }

        private static void Walk(IList<INullValueDictionary<string, object>> items, string parent, List<string> result)
        {
            if (items == null) return;
            foreach (var item in items)
            {
                // Nested titles accumulate their parents' titles, so "资格审查" under "第三章" becomes
                // "第三章/资格审查".
                string title = parent + (string)item["Title"];
                // Only the first space-separated token of the page entry is kept, so a value like
                // "6 XYZ …" gives "→6".
                result.Add(title + "→" + ((string)item["Page"]).Split(' ')[0]);
                Walk(item["Kids"] as IList<INullValueDictionary<string, object>>, title + "/", result);
            }
        }
    }
}
