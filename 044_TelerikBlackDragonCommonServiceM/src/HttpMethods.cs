/*
 * Holds the uppercase HTTP verb names as string constants, so they can be used wherever a
 * compile-time string is required.
 */
namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
    public static class HttpMethods
    {
        public const string Get = "GET";

        public const string Post = "POST";

        public const string Put = "PUT";

        public const string Delete = "DELETE";

        public const string Patch = "PATCH";
    }
}
