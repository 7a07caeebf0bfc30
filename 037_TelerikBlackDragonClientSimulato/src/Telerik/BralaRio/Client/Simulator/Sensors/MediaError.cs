/*
 * Media error sent as JSON with a code and an optional message that stays null unless given; the
 * constants name the codes 1 to 4.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    using Newtonsoft.Json;

    internal class MediaError
    {
        public const int MediaErrorAborted = 1;
        public const int MediaErrorNetwork = 2;
        public const int MediaErrorDecode = 3;
        public const int MediaErrorNoneSupported = 4;

        public MediaError(int code, string message = null)
        {
            this.Code = code;
            this.Message = message;
        }

        [JsonProperty("code")]
        public int Code;

        [JsonProperty("message")]
        public string Message;
    }
}
