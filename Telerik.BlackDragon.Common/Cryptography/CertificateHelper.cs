namespace Telerik.BlackDragon.Common.Cryptography
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Security.Certificates;
    using Org.BouncyCastle.X509;

    public static class CertificateHelper
    {
        /// <summary>
        /// A name that stands for the key pair: the SHA-1 hash of the DER-encoded public key, in lowercase hex. A
        /// certificate and the signing request it answers share it.
        /// </summary>
        public static string GenerateUniqueName(AsymmetricKeyParameter publicKey)
        {
            var keyInfo = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey).GetDerEncoded();
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(keyInfo).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Reads a DER or PEM certificate; false when the stream holds none.
        /// </summary>
        public static bool TryParseX509Certificate(Stream stream, out X509Certificate certificate)
        {
            try
            {
                certificate = new X509CertificateParser().ReadCertificate(stream);
            }
            catch (Exception ex) when (ex is CertificateException || ex is IOException || ex is ArgumentException)
            {
                certificate = null;
            }

            return certificate != null;
        }
    }
}
