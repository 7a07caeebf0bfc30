/*
 * Holds an access token with its expiration date under camel-case serialized names, plus an
 * extension that tells whether the token has expired.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.Authentication
{
    [DataContract]
    public class ImpersonatedTokenData
    {
        [DataMember(Name = "accessToken")]
        public string AccessToken { get; set; }

        [DataMember(Name = "expirationDate")]
        public DateTime ExpirationDate { get; set; }
    }

    public static class ImpersonatedTokenDataExtensions
    {
        public static bool IsExpired(this ImpersonatedTokenData token)
        {
            // A date equal to now is not yet expired; the stored date is compared with UTC now
            // without conversion.
            return token.ExpirationDate < DateTime.UtcNow;
        }
    }
}
