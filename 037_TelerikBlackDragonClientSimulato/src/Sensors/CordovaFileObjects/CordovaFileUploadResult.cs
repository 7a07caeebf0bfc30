namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
	using Newtonsoft.Json;

	/// <summary>
	/// Result of an upload, serialized as bytesSent, responseCode and response. The constructor
	/// sets all three fields together.
	/// </summary>
	internal class CordovaFileUploadResult
    {
        [JsonProperty("bytesSent")]
        public long BytesSent;

        [JsonProperty("responseCode")]
		public long ResponseCode;

        [JsonProperty("response")]
        public string Response;

		public CordovaFileUploadResult(long bytesSent, long responseCode, string response)
        {
            this.BytesSent = bytesSent;
            this.ResponseCode = responseCode;
            this.Response = response;
        }
    }
}
