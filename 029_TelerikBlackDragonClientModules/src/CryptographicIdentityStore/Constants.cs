/*
 * String keys for the identity store: one category name plus the command names for certificate
 * requests and cryptographic identities, kept as constants so every user matches the same literal.
 */
namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore
{
    public static class Constants
    {
        public const string CryptographicIdentityStoreCategory = "CryptographicIdentityStore";

        public const string DeleteCertificateRequestCommand = "DeleteCertificateRequest";

        public const string CompleteCertificateRequestCommand = "CompleteCertificateRequest";

        public const string DownloadCertificateRequestCommand = "DownloadCertificateRequest";

        public const string DeleteCryptographicIdentityCommand = "DeleteCryptographicIdentity";

        public const string ImportCryptographicIdentityCommand = "ImportCryptographicIdentity";

        public const string ExportCryptographicIdentityCommand = "ExportCryptographicIdentity";

        /// <summary>
        /// Unlike the commands above, the two creation commands carry the Command suffix in their
        /// values, so any lookup must use these exact strings.
        /// </summary>
        public const string CreateCertificationRequestCommand = "CreateCertificationRequestCommand";

        public const string CreateSelfSignedIdentityCommand = "CreateSelfSignedIdentityCommand";
    }
}
