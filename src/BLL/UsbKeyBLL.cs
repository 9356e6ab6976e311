/*
 * Reads certificate data from a USB key through CryptoAgent. GetAgent selects a certificate by key
 * type and usage, and yields null when none can be selected. The info getters turn that null into
 * "". The signing and encryption getters go through GetInsertedAgent instead: it tries the CA key
 * first, then the business-licence key, and throws when neither is present. GetFileSignature
 * expects certContent to have been read earlier from an agent for the same key.
 */
using System;
using CryptoKitLib;

namespace ZBTools.BLL
{
    /// <summary>
    /// 读取插入的加密锁（CA锁、电子营业执照）。锁不在时，信息类方法返回""。
    /// </summary>
    public class UsbKeyBLL
    {
        /// <summary>
        /// 指定类型锁的证书代理，锁不在时为null
        /// </summary>
        private static CryptoAgent GetAgent(CommonBLL.KeyType keyType, int usage)
        {
            CryptoAgent agent = new CryptoAgent();
            // A new agent is created on every call, so each getter selects the certificate again
            // and sees whichever key is inserted now.
            return agent.SelectCert((int)keyType, usage) ? agent : null;
        }

        /// <summary>
        /// 当前插入的锁（优先CA锁，其次电子营业执照）的证书代理，没有锁时抛出异常
        /// </summary>
        private static CryptoAgent GetInsertedAgent(int usage)
        {
            CryptoAgent agent = GetAgent(CommonBLL.KeyType.CA锁, usage) ?? GetAgent(CommonBLL.KeyType.电子营业执照, usage);
            if (agent == null) throw new Exception("未插入加密锁！");
            return agent;
        }

        private static string GetCertInfo(CommonBLL.KeyType keyType, string item)
        {
            CryptoAgent agent = GetAgent(keyType, CryptoAgent.Sign);
            return agent == null ? "" : agent.GetCertInfo(item);
        }

        /// <summary>
        /// 锁号
        /// </summary>
        public static string GetSelCertOperNo(CommonBLL.KeyType keyType)
        {
            return GetCertInfo(keyType, "SN");
        }

        /// <summary>
        /// 锁中的单位名称
        /// </summary>
        public static string GetCertUnitName(CommonBLL.KeyType keyType, long handle)
        {
            return GetCertInfo(keyType, "CN");
        }

        /// <summary>
        /// 证书有效期
        /// </summary>
        public static string GetCertValidDate(CommonBLL.KeyType keyType, long handle)
        {
            return GetCertInfo(keyType, "NotAfter");
        }

        /// <summary>
        /// 插入的锁中的统一社会信用代码
        /// </summary>
        public static string GetUscc(long handle)
        {
            // If the CA key is absent or its USCC is empty, the result is "", so the
            // business-licence key is tried next.
            string uscc = GetCertInfo(CommonBLL.KeyType.CA锁, "USCC");
            return uscc != "" ? uscc : GetCertInfo(CommonBLL.KeyType.电子营业执照, "USCC");
        }

        /// <summary>
        /// 签名证书
        /// </summary>
        public static CryptoAgent GetSignSC(long handle)
        {
            return GetInsertedAgent(CryptoAgent.Sign);
        }

        /// <summary>
        /// 加密证书
        /// </summary>
        public static CryptoAgent GetEnCryptSC(long handle)
        {
            return GetInsertedAgent(CryptoAgent.Encrypt);
        }

        /// <summary>
        /// Returns the content of whichever certificate the agent selected, so the same call serves
        /// signing and encryption agents alike.
        /// </summary>
        public static string GetSignCertContent(CryptoAgent sc)
        {
            return sc.GetCertContent();
        }

        public static string GetEnCryptCertContent(CryptoAgent sc)
        {
            return sc.GetCertContent();
        }

        /// <summary>
        /// 文件的数字签名（签名证书为certContent的锁所签）
        /// </summary>
        public static string GetFileSignature(string filePath, CryptoAgent sc, string certContent)
        {
            // If the key inserted now carries a different certificate from the one read earlier,
            // this throws before anything is signed.
            if (sc.GetCertContent() != certContent) throw new Exception("签名证书与加密锁不符！");
            return sc.SignFile(filePath);
        }
    }
}
