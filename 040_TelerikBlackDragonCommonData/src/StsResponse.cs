/*
 * Maps a token service response, whose field names carry a wrap_ prefix, onto access token,
 * refresh token and error reason properties.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [DataContract]
    public class StsResponse
    {
        [DataMember(Name = "wrap_access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "wrap_refresh_token")]
        public string RefreshToken { get; set; }

        [DataMember(Name = "wrap_error_reason")]
        public string ErrorReason { get; set; }
    }
}
