/*
 * Answers resource requests from the embedded simulator browser by offering the URL to each
 * imported request processor in turn. The first processor whose response status is not
 * NotImplemented wins, and its body, reason phrase, status and headers are relayed to the browser.
 * The device's user agent, taken from the simulator load service, is added both to relayed
 * responses and to outgoing resource loads. When every processor declines and the network
 * connection type is None, the request is answered with RequestTimeout and the reason is sent to
 * the simulator log.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Helpers;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
	[Export(typeof(IRequestResourceService))]
	public class RequestResourceService : IRequestResourceService
	{
		/// <summary>
		/// The same header name is used for the relayed response headers and for the header
		/// injected before each resource load.
		/// </summary>
		private const string UserAgentHeaderName = "User-Agent";

		[Import]
		public ISimulatorLoadService SimulatorLoadService { get; set; }

		[Import]
		public INetworkConnectionService NetworkConnectionService { get; set; }

		/// <summary>
		/// Processors are tried in enumeration order; a NotImplemented response means the processor
		/// does not handle the URL, and the next one is tried.
		/// </summary>
		[ImportMany]
		public IEnumerable<IRequestProcessor> RequestProcessors { get; set; }

		[Import]
		public SimulatorLogSender SimulatorLogSender { get; set; }

		public void ProcessRequest(RequestResourceEventArgs args)
		{
			// Processors receive the trimmed URL, and the MIME type comes from its file extension.
			var url = ResourceNameHelper.TrimQuery(args.Url);
			var mimeType = Common.Helpers.MimeTypeHelper.GetMimeType(Path.GetExtension(url));
			System.Net.Http.HttpResponseMessage response = null;
			foreach (var processor in RequestProcessors)
			{
				response = processor.HandleRequest(url);
				if (response.StatusCode != HttpStatusCode.NotImplemented)
				{
					var stream = Stream.Null;
					if (response.Content != null)
					{
						// The content is read synchronously through Result so the stream can be
						// handed to the browser before this handler returns; with no content an
						// empty stream is sent.
						stream = response.Content.ReadAsStreamAsync().Result;
					}

					// Only the first value of each header is kept.
					var headers = response.Headers.ToDictionary(header => header.Key, header => header.Value.FirstOrDefault());

					headers.Add(UserAgentHeaderName, this.SimulatorLoadService.DeviceDefinition.OsInfo.UserAgent);

					args.RespondWith(stream, mimeType, response.ReasonPhrase, response.StatusCode, headers);
					break;
				}
			}

			// Reached with NotImplemented only when no processor accepted the URL; for any
			// connection type other than None, nothing is sent from here.
			if (response != null && response.StatusCode == HttpStatusCode.NotImplemented)
			{
				if (this.NetworkConnectionService.CurrentNetworkConnectionType == NetworkConnectionType.None)
				{
					response = new System.Net.Http.HttpResponseMessage(HttpStatusCode.RequestTimeout);
					// The default reason phrase for status 408 comes first, so the browser and the
					// log get that phrase followed by this explanation.
					response.ReasonPhrase += ". The Network Connection type is set to NONE.";

					args.RespondWith(Stream.Null, mimeType, response.ReasonPhrase, response.StatusCode);
					this.SimulatorLogSender.SendLog(response.ReasonPhrase);
				}
			}
		}

		public void BeforeResourceLoad(BeforeResourceLoadingEventArgs args)
		{
			// Runs for every resource load through SimulatorLoadService.OnBeforeResourceLoading.
			args.AddHeader(UserAgentHeaderName, this.SimulatorLoadService.DeviceDefinition.OsInfo.UserAgent);
		}
	}
}
