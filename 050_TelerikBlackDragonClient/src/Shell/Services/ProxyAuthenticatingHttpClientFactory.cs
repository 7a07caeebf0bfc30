/*
 * Builds HTTP clients whose handler authenticates against the configured proxy through a
 * credential store, and reports the client name used in the User-Agent. The User-Agent values are
 * computed once, in the static initializer, from the assembly version, the runtime and OS details
 * and the running Visual Studio version.
 */
using System;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Net.Http.Headers;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.Shell.Services
{
    using System.Collections.Generic;
    using Services;

    [Export(typeof(IHttpClientFactory))]
    [Export(typeof(IClientInformation))]
    internal class ProxyAuthenticatingHttpClientFactory : ProxyAuthenticatingHttpClientFactoryBase, IClientInformation
    {
        private const string ClientName = "Welmelin_VS";
        /// <summary>
        /// The single-string constructor creates a comment token, which is why the text has
        /// parentheses. For example, CLR 4.0.30319.42000, Win32NT 6.1.7601.65536, a 64-bit OS and
        /// VS 14.0 give (.NET CLR 4.0.30319.42000; Win32NT 6.1.7601.65536; x64; VS 14.0). The x64
        /// or x86 value reflects the operating system, not the process.
        /// </summary>
        private static readonly IEnumerable<ProductInfoHeaderValue> userAgentValues = new[]
        {
            new ProductInfoHeaderValue(ClientName, typeof(ProxyAuthenticatingHttpClientFactory).Assembly.GetName().Version.ToString()),
            new ProductInfoHeaderValue(string.Format("(.NET CLR {0}; {1} {2}; {3}; VS {4})", 
                                                        System.Environment.Version, 
                                                        System.Environment.OSVersion.Platform, 
                                                        System.Environment.OSVersion.Version, 
                                                        System.Environment.Is64BitOperatingSystem ? "x64" : "x86", 
                                                        GetVisualStudioVersion()))
        };

        private static string GetVisualStudioVersion()
        {
            // This runs during type initialization, so the DTE global service must be obtainable
            // when the class is first used.
            DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
            return dte.Version;
        }

		public string UserAgentClientName
		{
			get
			{
				return ClientName;
			}
		}

        protected override IEnumerable<ProductInfoHeaderValue> UserAgentValues
        {
            get { return userAgentValues; }
        }

        protected override HttpClientHandler CreateHttpClientHandler()
        {
            return new ProxyAuthenticatingHttpClientHandler(
                this.Proxy, 
                this.CredentialStoreService);
        }
    }
}
