/*
 * Defines HTTP contracts for a store of cryptographic identities and certificate signing requests,
 * offered twice with the same members, under identityStore and under account/identityStore. Within
 * each interface, several methods share the identities or certificationRequests route and are told
 * apart by the verb each declares or by having none, including the custom GENERATE verb. The
 * export routes stream a single item out. AllowExpiredTenantAccess on each interface covers all of
 * its members.
 */
using System.Collections.Generic;
using System.IO;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.IdentityStoreService
{
    /// <summary>
    /// Tells ImportIdentity which format the uploaded stream is in; Pkcs12 is 0 and X509Certificate
    /// is 1.
    /// </summary>
    public enum ImportType
    {
        Pkcs12,
        X509Certificate
    }

    [AllowExpiredTenantAccess, Route("identityStore")]
    public interface ICryptographicIdentityStoreServiceContract
    {
        [Route("identities")]
        IEnumerable<CryptographicIdentityData> GetIdentities();

        [Route("identities"), HttpMethod("GENERATE")]
        CryptographicIdentityData GenerateSelfSignedIdentity(IdentityGenerationData generationData);

        /// <summary>
        /// Returns an array, so one imported stream may produce several identities; the format and
        /// password travel in the query and the stream is the content.
        /// </summary>
        [Route("identities"), HttpMethod("POST")]
        CryptographicIdentityData[] ImportIdentity([FromQuery]ImportType importType, [FromQuery]string password, Stream stream);

        [Route("identities/export")]
        Stream GetIdentity([FromQuery]string identityAlias, [FromQuery]string password);

        [Route("identities"), HttpMethod("DELETE")]
        void RemoveIdentity([FromQuery]string identityAlias);

        [Route("certificationRequests")]
        CertificateRequestData[] GetCertificateRequests();

        /// <summary>
        /// Builds a request from subject name/value pairs; export and removal later pick a request
        /// by uniqueName in the query.
        /// </summary>
        [Route("certificationRequests"), HttpMethod("POST")]
        CertificateRequestData GenerateCertificationRequest(IDictionary<string, string> subjectNameValues);

        [Route("certificationRequests/export")]
        Stream GetCertificateRequest([FromQuery]string uniqueName);

        [Route("certificationRequests"), HttpMethod("DELETE")]
        void RemoveCertificateRequest([FromQuery]string uniqueName);
    }

    [AllowExpiredTenantAccess, Route("account/identityStore")]
    public interface IAccountCryptographicIdentityStoreServiceContract
    {
        [Route("identities")]
        IEnumerable<CryptographicIdentityData> GetIdentities();

        [Route("identities"), HttpMethod("GENERATE")]
        CryptographicIdentityData GenerateSelfSignedIdentity(IdentityGenerationData generationData);

        [Route("identities"), HttpMethod("POST")]
        CryptographicIdentityData[] ImportIdentity([FromQuery]ImportType importType, [FromQuery]string password, Stream stream);

        [Route("identities/export")]
        Stream GetIdentity([FromQuery]string identityAlias, [FromQuery]string password);

        [Route("identities"), HttpMethod("DELETE")]
        void RemoveIdentity([FromQuery]string identityAlias);

        [Route("certificationRequests")]
        CertificateRequestData[] GetCertificateRequests();

        [Route("certificationRequests"), HttpMethod("POST")]
        CertificateRequestData GenerateCertificationRequest(IDictionary<string, string> subjectNameValues);

        [Route("certificationRequests/export")]
        Stream GetCertificateRequest([FromQuery]string uniqueName);

        [Route("certificationRequests"), HttpMethod("DELETE")]
        void RemoveCertificateRequest([FromQuery]string uniqueName);
    }
}
