/*
 * An HTTP handler that sends requests through a given proxy and answers proxy authentication
 * challenges. Each request is sent once. If the response has a Basic, Digest or NTLM
 * Proxy-Authenticate header, the realm is parsed from it and the subclass turns the proxy address
 * and realm into credential store settings. Credentials from the store are then set on the proxy
 * and the request is sent again. The credential token is confirmed when the retry gets no further
 * proxy challenge, and discarded otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public abstract class ProxyAuthenticatingHttpClientHandlerBase : WebRequestHandler
    {
        /// <summary>
        /// Only these schemes start a retry, compared without regard to case. A challenge with any
        /// other scheme leaves the first response to be returned as it is.
        /// </summary>
        private static readonly HashSet<string> schemes =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "basic",
                "digest",
                "ntlm"
            };

        private readonly ICredentialStoreService credentialStoreService;

        public ProxyAuthenticatingHttpClientHandlerBase(IWebProxy proxy, ICredentialStoreService credentialStoreService)
        {
            this.credentialStoreService = credentialStoreService;

            this.UseProxy = true;
            this.PreAuthenticate = true;

            this.Proxy = proxy;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            // Kept so the retry goes to the URI the caller asked for, even if the first send
            // changed request.RequestUri.
            var realUri = request.RequestUri;

            var response = await base.SendAsync(request, cancellationToken);

            var authenticate = GetAuthenticationHeader(response);
            if (authenticate != null)
            {
                // The challenge comes from the proxy, so settings are built from the proxy address
                // for this URI, not from the target server.
                var proxyUri = this.Proxy.GetProxy(request.RequestUri);

                var parameters = GetAuthenticationParameters(authenticate);

                string realm;
                // With no realm parameter, realm stays null and is passed on as null.
                parameters.TryGetValue("realm", out realm);

                var settings = this.GetCredentialStoreSettings(proxyUri, realm);
                using (var credentialToken = await this.credentialStoreService.GetCredentialsAsync(settings))
                {
                    this.Proxy.Credentials = credentialToken.Credentials;
                    request.RequestUri = realUri;
                    // This call enters this same override again. A retry that is challenged again
                    // therefore runs the credential lookup once more before this token is settled.
                    response = await this.SendAsync(request, cancellationToken);

                    // Any Proxy-Authenticate header on the final response, whatever its scheme,
                    // discards the credentials.
                    if (!response.Headers.ProxyAuthenticate.Any())
                    {
                        credentialToken.Confirm();
                    }
                    else
                    {
                        credentialToken.Discard();
                    }
                }
            }

            return response;
        }

        protected abstract CredentialStoreSettings GetCredentialStoreSettings(Uri server, string realm);

        private static AuthenticationHeaderValue GetAuthenticationHeader(HttpResponseMessage response)
        {
            return response.Headers.ProxyAuthenticate.FirstOrDefault(header => schemes.Contains(header.Scheme));
        }

        private static IDictionary<string, string> GetAuthenticationParameters(AuthenticationHeaderValue header)
        {
            // Example: a Parameter of realm="corp" gives the key realm with the value corp. Only
            // CR, LF and tab are trimmed, so a space after a comma stays in the next key. Text
            // after a second '=' is dropped, tokens with no '=' are skipped, and a repeated key
            // makes ToDictionary throw.
            var parameter = header.Parameter ?? string.Empty;
            var tokens = parameter.Split(',');
            return tokens.Select(token => token.Trim('\r', '\n', '\t'))
                         .Select(token => token.Split('='))
                         .Where(tokenlets => tokenlets.Length > 1)
                         .ToDictionary(tokenlets => tokenlets[0].ToLowerInvariant(), tokenlets => tokenlets[1].Trim('"'));
        }
    }
}
