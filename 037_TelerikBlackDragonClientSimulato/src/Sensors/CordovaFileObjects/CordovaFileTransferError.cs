/*
 * Error payload for file transfers, serialized with the JSON names code, source, target and
 * http_status.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
	using Newtonsoft.Json;

	internal class CordovaFileTransferError
	{
		/// <summary>
		/// Values 1 to 4 for Code, telling apart a missing file, a bad URL, a connection failure
		/// and an abort.
		/// </summary>
		public const int FileNotFoundError = 1;
		public const int InvalidUrlError = 2;
		public const int ConnectionError = 3;
		public const int AbortError = 4;
		
		[JsonProperty("code")]
		public int Code;

		[JsonProperty("source")]
		public string Source;
		
		[JsonProperty("target")]
		public string Target;

		[JsonProperty("http_status")]
		public int HttpStatus;

		public CordovaFileTransferError(int code, string source, string target, int httpStatus)
		{
			this.Code = code;
			this.Source = source;
			this.Target = target;
			this.HttpStatus = httpStatus;
		}
	}
}
