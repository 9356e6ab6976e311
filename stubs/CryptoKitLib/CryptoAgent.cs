// 替身：CryptoKitLib.CryptoAgent，投标人加密锁（CA锁、电子营业执照）的密码代理。
// 锁以文件夹代替：设置 UsbKeyDir（宿主 .config 的 appSettings，或环境变量 ZBTOOLS_USBKEY）指向的文件夹，
// 其下每种锁一个子文件夹（CA锁、电子营业执照），内有签名证书 sign.crt/sign.key 与加密证书 enc.crt/enc.key（PEM）。
// 没有该文件夹即未插锁。stubs/make-usbkey.sh 用 openssl 制作。哈希、3DES、CMS 信封与签名都真实计算。
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509;

namespace CryptoKitLib
{
    public class CryptoAgent
    {
        /// <summary>签名证书</summary>
        public const int Sign = 1;
        /// <summary>加密证书</summary>
        public const int Encrypt = 2;

        private static readonly string[] KeyTypeDirs = { "CA锁", "电子营业执照" };
        private X509Certificate _cert;
        private AsymmetricKeyParameter _privateKey;

        /// <summary>插入的锁所在文件夹；没有设置或文件夹不存在时为null</summary>
        public static string KeyDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("ZBTOOLS_USBKEY");
                if (string.IsNullOrEmpty(dir)) dir = ConfigurationManager.AppSettings["UsbKeyDir"];
                return !string.IsNullOrEmpty(dir) && Directory.Exists(dir) ? dir : null;
            }
        }

        /// <summary>
        /// 选择锁中的证书。keyType：0 CA锁，1 电子营业执照；usage：Sign 或 Encrypt。锁或证书不在时返回false。
        /// </summary>
        public bool SelectCert(int keyType, int usage)
        {
            string dir = KeyDir;
            if (dir == null || keyType < 0 || keyType >= KeyTypeDirs.Length) return false;
            string name = Path.Combine(dir, KeyTypeDirs[keyType], usage == Sign ? "sign" : "enc");
            if (!File.Exists(name + ".crt") || !File.Exists(name + ".key")) return false;
            using (var reader = File.OpenRead(name + ".crt"))
                _cert = new X509CertificateParser().ReadCertificate(reader);
            using (var reader = new StreamReader(name + ".key"))
            {
                object key = new PemReader(reader).ReadObject();
                _privateKey = key is AsymmetricCipherKeyPair pair ? pair.Private : (AsymmetricKeyParameter)key;
            }
            return true;
        }

        /// <summary>证书内容（DER的Base64）</summary>
        public string GetCertContent()
        {
            return Convert.ToBase64String(_cert.GetEncoded());
        }

        /// <summary>
        /// 证书持有人信息：CN 单位名称，SN 锁号，USCC 统一社会信用代码，NotAfter 有效期（yyyy-MM-dd）
        /// </summary>
        public string GetCertInfo(string item)
        {
            switch (item)
            {
                case "CN": return SubjectValue(Org.BouncyCastle.Asn1.X509.X509Name.CN);
                case "SN": return SubjectValue(Org.BouncyCastle.Asn1.X509.X509Name.SerialNumber);
                case "USCC": return SubjectValue(Org.BouncyCastle.Asn1.X509.X509Name.OrganizationIdentifier);
                case "NotAfter": return _cert.NotAfter.ToLocalTime().ToString("yyyy-MM-dd");
            }
            return "";
        }

        private string SubjectValue(Org.BouncyCastle.Asn1.DerObjectIdentifier oid)
        {
            var values = _cert.SubjectDN.GetValueList(oid);
            return values.Count > 0 ? values[0] : "";
        }

        /// <summary>文件的分离式CMS签名（SHA1withRSA，含签名证书），Base64</summary>
        public string SignFile(string filePath)
        {
            var gen = new CmsSignedDataGenerator();
            gen.AddSigner(_privateKey, _cert, CmsSignedGenerator.DigestSha1);
            gen.AddCertificates(CollectionUtilities.CreateStore(new[] { _cert }));
            CmsSignedData signed = gen.Generate(new CmsProcessableByteArray(File.ReadAllBytes(filePath)), false);
            return Convert.ToBase64String(signed.GetEncoded());
        }

        /// <summary>字符串（UTF-8）的SHA1，大写十六进制</summary>
        public string CalculateDataHash(string data)
        {
            return Hex(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(data)));
        }

        /// <summary>文件的SHA1，大写十六进制</summary>
        public string CalculateFileHash(string filePath)
        {
            using (var fs = File.OpenRead(filePath))
                return Hex(SHA1.Create().ComputeHash(fs));
        }

        /// <summary>
        /// 用密钥串key对称加密文件到encFile，再解密到decFile以作校验。
        /// 返回：密钥串 | 密钥串Hash | 加密文件Hash | 解密文件Hash
        /// </summary>
        public string SymEncryptFile(string srcFile, string key, string algorithm, string encFile, string decFile)
        {
            Transform(srcFile, encFile, key, algorithm, true);
            Transform(encFile, decFile, key, algorithm, false);
            return string.Join("|", key, CalculateDataHash(key), CalculateFileHash(encFile), CalculateFileHash(decFile));
        }

        /// <summary>
        /// 用SymEncryptFile返回的串（或其中的密钥串）解密文件
        /// </summary>
        public bool SymDecryptFile(string encFile, string algorithm, string keyInfo, string decFile)
        {
            Transform(encFile, decFile, keyInfo.Split('|')[0], algorithm, false);
            return true;
        }

        /// <summary>用本证书作收件人做CMS数字信封，Base64</summary>
        public string EncryptMsgCMSEnvelope(string message, string algorithm)
        {
            var gen = new CmsEnvelopedDataGenerator();
            gen.AddKeyTransRecipient(_cert);
            CmsEnvelopedData data = gen.Generate(new CmsProcessableByteArray(Encoding.UTF8.GetBytes(message)), CipherOid(algorithm));
            return Convert.ToBase64String(data.GetEncoded());
        }

        /// <summary>用本证书的私钥打开CMS数字信封</summary>
        public string DecryptMsgCMSEnvelope(string envelope)
        {
            var data = new CmsEnvelopedData(Convert.FromBase64String(envelope));
            foreach (RecipientInformation recipient in data.GetRecipientInfos().GetRecipients())
            {
                return Encoding.UTF8.GetString(recipient.GetContent(_privateKey));
            }
            throw new CmsException("数字信封没有收件人");
        }

        private static string CipherOid(string algorithm)
        {
            if (algorithm == "3DES") return CmsEnvelopedGenerator.DesEde3Cbc;
            throw new NotSupportedException(algorithm);
        }

        private static void Transform(string inFile, string outFile, string key, string algorithm, bool encrypt)
        {
            CipherOid(algorithm);
            byte[] material = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
            using (TripleDES des = TripleDES.Create())
            {
                byte[] k = new byte[24], iv = new byte[8];
                Array.Copy(material, 0, k, 0, 24);
                Array.Copy(material, 24, iv, 0, 8);
                using (ICryptoTransform t = encrypt ? des.CreateEncryptor(k, iv) : des.CreateDecryptor(k, iv))
                using (var input = File.OpenRead(inFile))
                using (var output = new CryptoStream(File.Create(outFile), t, CryptoStreamMode.Write))
                {
                    input.CopyTo(output);
                }
            }
        }

        private static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
