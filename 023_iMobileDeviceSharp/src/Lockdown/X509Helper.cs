/*
 * Builds RSA key pairs and X.509 v3 certificates with BouncyCastle. GenerateKeyPair makes the
 * keys. GenerateRootCertificate self-signs a CA certificate with the root key. GenerateCertificate
 * issues a non-CA certificate for another public key and signs it with that root's private key.
 * Both certificate paths start from CreateGenerator, so every certificate shares the same fixed
 * issuer name, serial number one, SHA-1/RSA signature and validity window.
 */
using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using CE.iPhone.PList;

namespace iMobileDeviceSharp.Lockdown
{
    internal static class X509Helper
    {
        internal static AsymmetricCipherKeyPair GenerateKeyPair()
        {
            RsaKeyPairGenerator kpg = new RsaKeyPairGenerator();
            // Each call uses a 1024-bit modulus and a fresh SecureRandom, so two calls give
            // unrelated pairs.
            kpg.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            return kpg.GenerateKeyPair();
        }

        private static X509V3CertificateGenerator CreateGenerator(AsymmetricKeyParameter publicKey, string subject)
        {
            var generator = new X509V3CertificateGenerator();
            generator.SetSubjectDN(new X509Name(String.Format("CN={0}", subject)));
            generator.SetPublicKey(publicKey);
            generator.SetSerialNumber(BigInteger.One);
            generator.SetIssuerDN(new X509Name("CN=iPhone Authority"));
            // Moving the start back a day lets a peer whose clock runs up to a day behind still
            // accept the certificate; the end lies ten years after the same moment.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(10));
            generator.SetSignatureAlgorithm("SHA1WithRSAEncryption");
            return generator;
        }

        internal static X509Certificate GenerateRootCertificate(AsymmetricCipherKeyPair rootKey)
        {
            var generator = CreateGenerator(rootKey.Public, "iPhone Authority");
            // The critical BasicConstraints extension has cA set to true, so this self-signed
            // certificate can act as issuer for the ones GenerateCertificate makes.
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
            return generator.Generate(rootKey.Private);
        }

        internal static X509Certificate GenerateCertificate(AsymmetricKeyParameter publicKey, AsymmetricKeyParameter rootPrivateKey, string subject, int? keyUsage = null)
        {
            var generator = CreateGenerator(publicKey, subject);
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(false));
            // With no keyUsage the KeyUsage extension is left out entirely rather than written
            // empty.
            if (keyUsage != null)
            {
                generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(keyUsage.Value));
            }
            return generator.Generate(rootPrivateKey);
        }
    }
}
