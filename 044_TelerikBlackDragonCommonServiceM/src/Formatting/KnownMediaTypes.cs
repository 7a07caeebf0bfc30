/*
 * Shared media-type header values: a wildcard matching any type, plus two vendor types, one for
 * JSON payloads and one for exception payloads.
 */
using System.Net.Http.Headers;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Formatting {
	public static class KnownMediaTypes {
		public static readonly MediaTypeHeaderValue All = new MediaTypeHeaderValue("*/*");
		public static readonly MediaTypeHeaderValue WelmelinJson = new MediaTypeHeaderValue("application/vnd.welmelin+json");
		public static readonly MediaTypeHeaderValue WelmelinException = new MediaTypeHeaderValue("application/vnd.welmelin+exception");
	}
}
