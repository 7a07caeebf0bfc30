// Stand-in for the backend data service SDK: a request that the handlers build and that runs as one HTTP call,
// whose JSON answer carries the value under "Result".
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Everlive.Sdk.Core.Result;

namespace Telerik.Everlive.Sdk.Core.Result
{
    public class RequestResult<T>
    {
        public bool Success { get; set; }

        public T Value { get; set; }

        public Exception Error { get; set; }
    }
}

namespace Telerik.Everlive.Sdk.Core.Facades
{
    public class GenericRequestFacade<T>
    {
        private readonly EverliveAccountSettings settings;
        private readonly HttpMethod method;
        private readonly string path;
        private readonly object body;

        public GenericRequestFacade(EverliveAccountSettings settings, HttpMethod method, string path, object body = null)
        {
            this.settings = settings;
            this.method = method;
            this.path = path;
            this.body = body;
        }

        /// <summary>
        /// Sends the request; a failed call throws.
        /// </summary>
        public async Task<T> ExecuteAsync()
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(this.method, new Uri(this.settings.BaseUri, this.path)))
            {
                if (this.settings.AuthorizationStrategy == AuthorizationStrategy.MasterKey)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("MasterKey", this.settings.AuthorizationData);
                }

                if (this.body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(this.body), Encoding.UTF8, "application/json");
                }

                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new HttpRequestException(string.Format("{0} {1}: {2}", (int)response.StatusCode, response.ReasonPhrase, text));
                    }

                    if (string.IsNullOrWhiteSpace(text))
                    {
                        return default(T);
                    }

                    var result = JObject.Parse(text)["Result"];
                    return result == null ? default(T) : result.ToObject<T>();
                }
            }
        }

        /// <summary>
        /// Sends the request; a failure is handed back in the result instead of thrown.
        /// </summary>
        public async Task<RequestResult<T>> TryExecuteAsync()
        {
            try
            {
                var value = await this.ExecuteAsync().ConfigureAwait(false);
                return new RequestResult<T> { Success = true, Value = value };
            }
            catch (Exception ex)
            {
                return new RequestResult<T> { Success = false, Error = ex };
            }
        }
    }
}
