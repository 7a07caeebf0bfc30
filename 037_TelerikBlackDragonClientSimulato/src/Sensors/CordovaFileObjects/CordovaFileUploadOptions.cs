namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
	using System.Collections.Generic;

	using Newtonsoft.Json.Linq;

	/// <summary>
	/// Upload options read by position from the Cordova arguments array. Indexes 0 and 1 are not
	/// read here, and the private setters fix every value once the constructor finishes.
	/// </summary>
	internal class CordovaFileUploadOptions
    {
        public string FileKey { get; private set; }

        public string FileName { get; private set; }

        public string MimeType { get; private set; }

        public IDictionary<string, string> Params { get; private set; }

        public bool TrustAllHosts { get; private set; }

        public bool ChunkedMode { get; private set; }

        public IDictionary<string, string> Headers { get; private set; }

		public int Id { get; private set; }

        public string HttpMethod { get; private set; }

		public CordovaFileUploadOptions(string arguments)
        {
            // Null or empty strings fall back to defaults: fileKey becomes "file", fileName
            // "image.jpg" and mimeType "image/jpeg". For example, "" at index 3 yields
            // "image.jpg".
            var fileKey = SensorArgumentsHelper.GetArgument<string>(arguments, 2);
			if (string.IsNullOrEmpty(fileKey))
			{
				this.FileKey = "file";
			}
			else
			{
				this.FileKey = fileKey;
			}

			var fileName = SensorArgumentsHelper.GetArgument<string>(arguments, 3);
			if (string.IsNullOrEmpty(fileName))
            {
				this.FileName = "image.jpg";
			}
			else
			{
				this.FileName = fileName;
			}

			var mimeType = SensorArgumentsHelper.GetArgument<string>(arguments, 4);
			if (string.IsNullOrEmpty(mimeType))
			{
				this.MimeType = "image/jpeg";
			}
			else
			{
				this.MimeType = mimeType;
			}

			// ParseMapObject turns the params object at index 5 into a string map, and the headers
			// object at index 8 is handled the same way.
			var paramsObject = SensorArgumentsHelper.GetArgument<JObject>(arguments, 5);
			this.Params = SensorArgumentsHelper.ParseMapObject(paramsObject);

			// A null flag at index 6 or 7 becomes false through the nullable read.
			this.TrustAllHosts = SensorArgumentsHelper.GetArgument<bool?>(arguments, 6) ?? false;

			this.ChunkedMode = SensorArgumentsHelper.GetArgument<bool?>(arguments, 7) ?? false;

			var headersObject = SensorArgumentsHelper.GetArgument<JObject>(arguments, 8);
			this.Headers = SensorArgumentsHelper.ParseMapObject(headersObject);

            // Id and HttpMethod get no defaults, so they keep whatever GetArgument returns for
            // indexes 9 and 10.
            this.Id = SensorArgumentsHelper.GetArgument<int>(arguments, 9);

            this.HttpMethod = SensorArgumentsHelper.GetArgument<string>(arguments, 10);
        }
    }
}
