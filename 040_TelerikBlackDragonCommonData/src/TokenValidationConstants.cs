namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// String keys for the token fields checked during validation (issuer, expiry, audience, client
    /// id and token id), plus the name of the HMAC-SHA256 algorithm.
    /// </summary>
    public static class TokenValidationConstants
    {
        public const string IssuerKey = "Issuer";
        public const string ExpiresOnKey = "ExpiresOn";
        public const string AudienceKey = "Audience";
        public const string ClientIdKey = "http://schemas.sitefinity.com/ws/2011/06/identity/claims/clientid";
        public const string TokenIdKey = "TokenId";
        public const string HMACSHA256Key = "HMACSHA256";
    }
}
