/*
 * Overload that creates a client through the factory with no handler setup, passing only the
 * delegating handlers.
 */
using System.ComponentModel;
using System.Net.Http;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class HttpClientFactoryExtensions {
		public static HttpClient CreateHttpClient(this IHttpClientFactory factory, params DelegatingHandler[] delegatingHandlers) {
			return factory.CreateHttpClient(null, delegatingHandlers);
		}
	}
}
