/*
 * Checks several things about the key folder made by TestEnv. UsbKeyBLL must read the lock number,
 * holder, validity and credit code from it. It must produce a detached CMS signature that verifies
 * against the signing certificate. Once the key is removed, it must return empty text or throw.
 * FrmCA must pack the same holder data for its page.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Cms;
using Xunit;
using ZBTools.BLL;

namespace ZBTools.Tests
{
    /// <summary>替身脚本制作的加密锁经 UsbKeyBLL 读取；FrmCA 交给页面的数据</summary>
    public class UsbKeyTests
    {
        [Fact]
        public void KeyMadeByScript_ShowsHolderAndSignsFiles()
        {
            TestEnv.InsertKey(true);
            foreach (CommonBLL.KeyType type in new[] { CommonBLL.KeyType.CA锁, CommonBLL.KeyType.电子营业执照 })
            {
                Assert.Equal(TestEnv.LockNo, UsbKeyBLL.GetSelCertOperNo(type));
                Assert.Equal(TestEnv.UnitName, UsbKeyBLL.GetCertUnitName(type, 0));
                // The script-made key is expected to be valid until 365 days from today, compared
                // as yyyy-MM-dd.
                Assert.Equal(DateTime.Now.AddDays(365).ToString("yyyy-MM-dd"), UsbKeyBLL.GetCertValidDate(type, 0));
            }
            Assert.Equal("", UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.错误类型));
            Assert.Equal(TestEnv.Uscc, UsbKeyBLL.GetUscc(0));

            var sign = UsbKeyBLL.GetSignSC(0);
            var enc = UsbKeyBLL.GetEnCryptSC(0);
            string signCert = UsbKeyBLL.GetSignCertContent(sign);
            Assert.NotEqual(signCert, UsbKeyBLL.GetEnCryptCertContent(enc));

            string file = Path.Combine(TestEnv.NewTempDir(), "投标函.pdf");
            File.WriteAllText(file, "内容");
            // The signature carries no content, so the file bytes are supplied again as the signed
            // content before the signer is checked.
            var signed = new CmsSignedData(new CmsProcessableByteArray(File.ReadAllBytes(file)),
                Convert.FromBase64String(UsbKeyBLL.GetFileSignature(file, sign, signCert)));
            SignerInformation signer = signed.GetSignerInfos().GetSigners().Cast<SignerInformation>().Single();
            var cert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(Convert.FromBase64String(signCert));
            Assert.True(signer.Verify(cert));
            // xUnit's Assert.Throws matches the exact type, so signing with the encryption
            // certificate must throw a plain Exception, not a subclass.
            Assert.Throws<Exception>(() => UsbKeyBLL.GetFileSignature(file, sign, UsbKeyBLL.GetEnCryptCertContent(enc)));
        }

        [Fact]
        public void NoKeyInserted_InfoIsEmptyAndCertificatesFail()
        {
            TestEnv.InsertKey(false);
            try
            {
                Assert.Equal("", UsbKeyBLL.GetSelCertOperNo(CommonBLL.KeyType.CA锁));
                Assert.Equal("", UsbKeyBLL.GetCertUnitName(CommonBLL.KeyType.电子营业执照, 0));
                Assert.Equal("", UsbKeyBLL.GetUscc(0));
                Assert.Throws<Exception>(() => UsbKeyBLL.GetSignSC(0));
            }
            finally
            {
                // The environment variable is shared by the whole process, so the key is put back
                // even when an assertion fails.
                TestEnv.InsertKey(true);
            }
        }

        [Fact]
        public void FrmCA_PageDataHoldsLockHolderAndValidity()
        {
            TestEnv.InsertKey(true);
            using (var form = new FrmCA())
            {
                // SerialValueFromXml is private and called by reflection; it returns a title and a
                // JSON array of Name/Value rows, separated by a backspace character.
                string data = (string)typeof(FrmCA).GetMethod("SerialValueFromXml", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
                string[] parts = data.Split('\b');
                Assert.Equal("加密锁信息", parts[0]);
                JArray rows = JArray.Parse(parts[1]);
                Assert.Equal(new[] { "锁号", "投标人名称", "有效期" }, rows.Select(r => (string)r["Name"]));
                Assert.Equal(new[] { TestEnv.LockNo, TestEnv.UnitName, DateTime.Now.AddDays(365).ToString("yyyy-MM-dd") }, rows.Select(r => (string)r["Value"]));
                Assert.Equal(CommonBLL.KeyType.CA锁, form._keyType);
            }
        }
    }
}
