using System.ComponentModel;
using System.Net.Http;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.ServerClient
{
    /// <summary>
    /// <para>Defines extension methods for the <see cref="HttpResponseMessage"/> class.</para>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Throws an exception if the <see cref="HttpResponseMessage.IsSuccessStatusCode"/> property for the <see cref="HttpResponseMessage"/> is false.
        /// </summary>
        /// <remarks>The thrown exception carries the custom error message and wraps the exception built from the response as its inner exception.</remarks>
        public static async Task EnsureSuccessStatusCode(this HttpResponseMessage responseMessage, string errorMessage)
        {
            if (!responseMessage.IsSuccessStatusCode)
            {
                // Only for an unsuccessful status; the built exception becomes the inner exception
                // of a general one carrying the caller's message.
                var innerException = await HttpRequestMessageCreator.AsExceptionAsync(responseMessage);
                throw new System.Exception(errorMessage, innerException);
            }
        }
    }
}
