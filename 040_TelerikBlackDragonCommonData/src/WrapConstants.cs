namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Parameter names of the OAuth WRAP protocol, all prefixed wrap_, for token requests and
    /// responses. They cover access and refresh tokens, client id, secret and state, the
    /// verification code, the callback, the error reason, the assertion and its format, and the
    /// access token lifetime.
    /// </summary>
    public static class WrapConstants
    {
        public const string AccessTokenParameterName = "wrap_access_token";

        public const string ClientIdParameterName = "wrap_client_id";

        public const string ClientSecretParameterName = "wrap_client_secret";

        public const string VerificationCodeParameterName = "wrap_verification_code";

        public const string ClientStateParameterName = "wrap_client_state";

        public const string CallbackParameterName = "wrap_callback";

        public const string ErrorReasonParameterName = "wrap_error_reason";

        public const string RefreshTokenParameterName = "wrap_refresh_token";

        public const string AssertionFormatParameterName = "wrap_assertion_format";

        public const string AssertionParameterName = "wrap_assertion";

        public const string AccessTokenEpiresInParameterName = "wrap_access_token_expires_in";
    }
}
