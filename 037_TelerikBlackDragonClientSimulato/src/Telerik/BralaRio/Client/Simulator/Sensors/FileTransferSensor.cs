/*
 * Simulates the Cordova FileTransfer plugin: the upload, download and abort actions registered in
 * the constructor move files between the persistent storage root and http or https addresses.
 * Uploads post the file as multipart form data through an HttpClient kept per transfer id, and
 * FinishMultipartFileUploadAsync finds its context through uploadTokens, keyed by task id.
 * Downloads run on a WebClient kept per transfer id, whose DownloadFileCompleted handler gets its
 * context from the token passed as user state. Failures go back through ReportCordovaError as a
 * FileTransferError with a Cordova code and an HTTP status.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using Logging;
    using Newtonsoft.Json;
    using Telerik.BlackDragon.Client.Core;
    using Newtonsoft.Json.Linq;
    using Services;
    using Services.ExecuteProcessors;
    using CordovaFileObjects;

    public class FileTransferSensor : SimulatorSensorBase
    {
        private const string SensorServiceName = "FileTransfer";

        /// <summary>
        /// Download clients by transfer id; a client stays here until its completion handler or a
        /// failed start disposes it.
        /// </summary>
        private readonly Dictionary<int, WebClient> webClients;
        /// <summary>
        /// Upload clients by transfer id, created on first use and disposed once no upload token
        /// refers to that id.
        /// </summary>
        private readonly ConcurrentDictionary<int, HttpClient> httpClients;
        /// <summary>
        /// Upload context keyed by the Id of the HttpClient post task, not by the transfer id.
        /// Removal in FinishMultipartFileUploadAsync marks an upload as finished.
        /// </summary>
        private readonly ConcurrentDictionary<int, CordovaFileTransferToken> uploadTokens;

        public FileTransferSensor()
        {
            this.webClients = new Dictionary<int, WebClient>();
            this.httpClients = new ConcurrentDictionary<int, HttpClient>();
            this.uploadTokens = new ConcurrentDictionary<int, CordovaFileTransferToken>();

            // Maps each action name to its handler in the inherited methods table.
            this.methods.AddRange(new Dictionary<string, Action<CallbackInvocator, string>>
            {
                {"upload", this.Upload },
                {"download", this.Download },
                {"abort", this.Abort }
            });
        }

        [Import]
        public INetworkConnectionService NetworkConnectionService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public Common.Helpers.IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        internal ICordovaFileObjectsUtils CordovaFileObjectsUtils { get; set; }

        public override string ServiceName
        {
            get
            {
                return SensorServiceName;
            }
        }

        /// <summary>
        /// Cancels every live transfer but leaves the maps alone. Each cancellation goes through
        /// the normal completion path, which reports AbortError and releases the client.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            foreach (var client in this.webClients.Values)
            {
                client.CancelAsync();
            }

            foreach (var client in this.httpClients.Values)
            {
                client.CancelPendingRequests();
            }
        }

        /// <summary>
        /// Arguments: 0 is the local file path relative to the persistent storage root and 1 the
        /// target address; the whole argument string also feeds CordovaFileUploadOptions.
        /// </summary>
        private void Upload(CallbackInvocator invocator, string arguments)
        {
            string localFileName = string.Empty;
            string address = string.Empty;

            CordovaFileUploadOptions fileUploadOptions;
            try
            {
                localFileName = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                address = SensorArgumentsHelper.GetArgument<string>(arguments, 1);
                fileUploadOptions = new CordovaFileUploadOptions(arguments);
            }
            catch
            {
                // Any parse failure is reported as InvalidUrlError with 400, carrying whichever of
                // the two strings were read before the failure, possibly empty ones.
                ReportCordovaError(localFileName, address, invocator, CordovaFileTransferError.InvalidUrlError, 400);
                return;
            }

            // The relative name is resolved to a full URI under the persistent storage root; its
            // LocalPath is what gets checked on disk and read.
            string storageLocation = this.CordovaFileObjectsUtils.GetStorageRoot(StorageType.Persistent);
            var localFullFileName = this.CordovaFileObjectsUtils.GetFileOrDirectoryFullPath(storageLocation, localFileName);
            var localFullFileUrl = new Uri(localFullFileName);

            // Checks run in a fixed order: missing file, bad address, then no network. A missing
            // file is therefore reported even when offline.
            if (!this.FileSystemHelper.FileExists(localFullFileUrl.LocalPath))
            {
                ReportCordovaError(localFullFileName, address, invocator, CordovaFileTransferError.FileNotFoundError, 400);
                return;
            }

            if (!ValidateAddress(address))
            {
                ReportCordovaError(localFullFileName, address, invocator, CordovaFileTransferError.InvalidUrlError, 400);
                return;
            }

            if (this.NetworkConnectionService.CurrentNetworkConnectionType == NetworkConnectionType.None)
            {
                // Being offline is reported as ConnectionError with 408, RequestTimeout.
                ReportCordovaError(localFullFileName, address, invocator, CordovaFileTransferError.ConnectionError, (int)HttpStatusCode.RequestTimeout);
                return;
            }

            try
            {
                var uploadToken = new CordovaFileTransferToken(fileUploadOptions.Id,
                                                               localFullFileUrl.LocalPath,
                                                               address,
                                                               invocator);

                // A client reused for the same id keeps the headers it was created with; new
                // headers apply only when the client is first created.
                HttpClient httpClient = this.GetHttpClient(fileUploadOptions.Id, fileUploadOptions.Headers);
                this.MultipartFileUpload(httpClient,
                                         localFullFileUrl.LocalPath,
                                         address,
                                         fileUploadOptions,
                                         uploadToken);
            }
            catch
            {
                // A failure while building or posting, such as a header the HttpClient rejects,
                // disposes the client unless an upload token for the id is still pending, and
                // reports ConnectionError with 500.
                this.DisposeHttpClient(fileUploadOptions.Id);
                ReportCordovaError(localFullFileName, address, invocator, CordovaFileTransferError.ConnectionError, (int)HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Arguments: 0 is the source address, 1 the target path relative to the persistent storage
        /// root, 3 the transfer id and 4 a headers object; index 2 is not read.
        /// </summary>
        private void Download(CallbackInvocator invocator, string arguments)
        {
            string address = string.Empty;
            string filePath = string.Empty;

            int id;
            JObject headers;
            IDictionary<string, string> httpHeaders;
            try
            {
                address = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                filePath = SensorArgumentsHelper.GetArgument<string>(arguments, 1);
                id = SensorArgumentsHelper.GetArgument<int>(arguments, 3);
                headers = SensorArgumentsHelper.GetArgument<JObject>(arguments, 4);
                httpHeaders = SensorArgumentsHelper.ParseMapObject(headers);
            }
            catch (Exception)
            {
                ReportCordovaError(address, filePath, invocator, CordovaFileTransferError.InvalidUrlError, 400);
                return;
            }

            string storageLocation = this.CordovaFileObjectsUtils.GetStorageRoot(StorageType.Persistent);
            var localFullFileName = this.CordovaFileObjectsUtils.GetFileOrDirectoryFullPath(storageLocation, filePath);

            if (!ValidateAddress(address))
            {
                ReportCordovaError(localFullFileName, address, invocator, CordovaFileTransferError.InvalidUrlError, 400);
                return;
            }

            if (this.NetworkConnectionService.CurrentNetworkConnectionType == NetworkConnectionType.None)
            {
                ReportCordovaError(address, localFullFileName, invocator, CordovaFileTransferError.ConnectionError, (int)HttpStatusCode.RequestTimeout);
                return;
            }

            this.StartDownload(address, localFullFileName, id, httpHeaders, invocator);
        }

        /// <summary>
        /// Cancels whichever client is registered under the id; an unknown id does nothing. The
        /// cancelled transfer then reports AbortError through its own completion path.
        /// </summary>
        private void Abort(CallbackInvocator invocator, string arguments)
        {
            var id = SensorArgumentsHelper.GetArgument<int>(arguments, 0);
            WebClient webClient;
            if (this.webClients.TryGetValue(id, out webClient))
            {
                webClient.CancelAsync();
            }

            HttpClient httpClient;
            if (this.httpClients.TryGetValue(id, out httpClient))
            {
                httpClient.CancelPendingRequests();
            }
        }

        /// <summary>
        /// Builds the file entry returned on success before starting, so the completion handler
        /// needs nothing but the token.
        /// </summary>
        private void StartDownload(string address, string localFullFileName, int id, IDictionary<string, string> httpHeaders, CallbackInvocator invocator)
        {
            try
            {
                var uri = new Uri(address);
                var cordovaFileEntry = this.CordovaFileObjectsUtils.CreateFileEntry(Path.GetFileName(localFullFileName), new Uri(localFullFileName));
                                
                // A download token carries the address as Source and the file entry as Target; an
                // upload token carries the local path as Source and the address as Target.
                var downloadToken = new CordovaFileTransferToken(id,
                                                                 address,
                                                                 cordovaFileEntry,
                                                                 invocator);

                WebClient webClient;
                // Fails with ConnectionError 500 when a client with the same id is still busy; an
                // idle one is replaced.
                if (!this.TryCreateWebClient(id, out webClient))
                {
                    ReportCordovaError(address, localFullFileName, invocator, CordovaFileTransferError.ConnectionError, (int)HttpStatusCode.InternalServerError);
                    return;
                }

                InitializeWebClientParams(httpHeaders, webClient.Headers);
                // The token rides along as user state and comes back in the event args of
                // DownloadFileCompleted.
                webClient.DownloadFileAsync(uri, localFullFileName, downloadToken);
            }
            catch (Exception)
            {
                // A synchronous failure force-disposes the client before reporting 500, so the id
                // is free again.
                this.DisposeWebClient(id, true);
                ReportCordovaError(address, localFullFileName, invocator, CordovaFileTransferError.ConnectionError, (int)HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Runs when a download ends, whether it completed, failed or was cancelled; events without
        /// a transfer token are ignored.
        /// </summary>
        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var uploadToken = e.UserState as CordovaFileTransferToken;
            if (uploadToken == null)
            {
                return;
            }

            var address = (string)uploadToken.Source;
            var invocator = uploadToken.Invocator;
            var localFullFileName = string.Empty;
            var cordovaFileEntry = uploadToken.Target as CordovaFileEntry;
            if (cordovaFileEntry != null)
            {
                // The disk path is recovered from the entry's FullPath so that the result can be
                // checked on disk.
                localFullFileName = this.CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(cordovaFileEntry.FullPath).LocalPath;
            }

            // Cancellation takes precedence and is reported as AbortError. Success needs no error
            // and the file actually present on disk, and anything else is ConnectionError 400.
            if (e.Cancelled)
            {
                ReportCordovaError(address, localFullFileName, invocator, CordovaFileTransferError.AbortError, 400);
            }
            else if (cordovaFileEntry != null && this.FileSystemHelper.FileExists(localFullFileName)
                                              && e.Error == null)
            {
                invocator.Success(uploadToken.Target);
            }
            else
            {
                if (e.Error != null)
                {
                    // Logs the inner exception's message when there is one, otherwise the outer
                    // message.
                    this.Logger.LogException(e.Error.InnerException != null ? e.Error.InnerException.Message : e.Error.Message);
                }

                ReportCordovaError(address, localFullFileName, invocator, CordovaFileTransferError.ConnectionError, 400);
            }

            // Force disposal removes the client even if it still reports busy, which frees the id
            // for the next download.
            this.DisposeWebClient(uploadToken.Id, true);
        }

        /// <summary>
        /// Returns false only when a busy client already holds the id. Otherwise any previous
        /// client is disposed, and a new one with the completion handler attached is registered.
        /// </summary>
        private bool TryCreateWebClient(int id, out WebClient result)
        {
            result = null;
            if (!this.DisposeWebClient(id, false))
            {
                return false;
            }

            result = new WebClient();
            result.DownloadFileCompleted += DownloadFileCompleted;

            this.webClients[id] = result;
            return true;
        }

        private void DisposeWebClient(WebClient webClient)
        {
            webClient.DownloadFileCompleted -= DownloadFileCompleted;
            webClient.Dispose();
        }

        /// <summary>
        /// Returns false only when the id has a busy client and force is false; an id with no
        /// client counts as success.
        /// </summary>
        private bool DisposeWebClient(int id, bool force)
        {
            WebClient webClient;
            if (this.webClients.TryGetValue(id, out webClient))
            {
                if (webClient.IsBusy && !force)
                {
                    return false;
                }

                this.DisposeWebClient(webClient);
                this.webClients.Remove(id);
            }

            return true;
        }

        private HttpClient GetHttpClient(int id, IDictionary<string, string> headers)
        {
            HttpClient httpClient = null;
            if (!this.httpClients.TryGetValue(id, out httpClient))
            {
                httpClient = new HttpClient();
                this.httpClients[id] = httpClient;
                InitializeHttpHeaders(headers, httpClient.DefaultRequestHeaders);
            }

            return httpClient;
        }

        /// <summary>
        /// Disposes and removes the client only when no upload token with that transfer id remains.
        /// A client shared by overlapping uploads therefore survives until the last one finishes.
        /// </summary>
        private void DisposeHttpClient(int id)
        {
            HttpClient httpClient;
            if (this.httpClients.TryGetValue(id, out httpClient) && !DoesHttpClientHavePendingRequest(id))
            {
                httpClient.Dispose();
                this.httpClients.TryRemove(id, out httpClient);
            }
        }

        private bool DoesHttpClientHavePendingRequest(int id)
        {
            return this.uploadTokens.Any(x => x.Value.Id == id);
        }

        /// <summary>
        /// Reads the whole file into memory, posts it as one part of a multipart form, and records
        /// the token for the response continuation.
        /// </summary>
        private void MultipartFileUpload( HttpClient httpClient,
                                          string localFileName, 
                                          string address,
                                          CordovaFileUploadOptions options,
                                          CordovaFileTransferToken uploadToken)
        {
            byte[] fileBytes = File.ReadAllBytes(localFileName);
            var fileMemoryStream = new MemoryStream(fileBytes);
            var fileContent = new StreamContent(fileMemoryStream);
            // The boundary includes the current tick count, so uploads started at different ticks
            // get different boundaries.
            var content = new MultipartFormDataContent("Upload----" + DateTime.Now.Ticks);
            content.Add(fileContent, options.FileKey, options.FileName);
            MediaTypeHeaderValue contentTypeHeader;
            // An unparsable MIME type leaves the part without a Content-Type header rather than
            // failing the upload.
            if (MediaTypeHeaderValue.TryParse(options.MimeType, out contentTypeHeader))
            {
                fileContent.Headers.ContentType = contentTypeHeader;
            }

            InitializeHttpHeaders(options.Params, content.Headers);
            var task = httpClient.PostAsync(address, content);
            // The token is stored before the continuation is attached, so
            // FinishMultipartFileUploadAsync always finds it under the task's Id.
            this.uploadTokens[task.Id] = uploadToken;
            // After the continuation, the request content is disposed and the client is released
            // if no other upload for the id is still pending.
            task.ContinueWith(this.FinishMultipartFileUploadAsync)
                .Finally(() =>
                {
                    content.Dispose();
                    this.DisposeHttpClient(uploadToken.Id);
                }, false);
        }

        /// <summary>
        /// Returns early when the token is gone, so each upload is reported at most once.
        /// </summary>
        private async void FinishMultipartFileUploadAsync(Task<HttpResponseMessage> uploadTask)
        {
            CordovaFileTransferToken uploadToken;
            if (!this.uploadTokens.TryRemove(uploadTask.Id, out uploadToken))
            {
                return;
            }

            string localFileName = (string)uploadToken.Source;
            string address = (string)uploadToken.Target;
            var invocator = uploadToken.Invocator;

            // Cancellation, from Abort or Reset, is reported as AbortError with 400.
            if (uploadTask.IsCanceled)
            {
                ReportCordovaError(localFileName, address, invocator, CordovaFileTransferError.AbortError, 400);
                return;
            }

            if (uploadTask.HasCompletedSuccessfully())
            {
                using (var responseMessage = uploadTask.Result)
                {
                    // A reply outside the 2xx range is a ConnectionError carrying the server's
                    // status, e.g. 404 for a missing endpoint.
                    if (!responseMessage.IsSuccessStatusCode)
                    {
                        ReportCordovaError(localFileName, address, invocator, CordovaFileTransferError.ConnectionError, (int)responseMessage.StatusCode);
                        return;
                    }

                    var responseContent = await responseMessage.Content.ReadAsStringAsync();
                    var response = responseContent;
                    var fileInfo = new FileInfo(localFileName);
                    // The result holds the uploaded file's size in bytes, the status code and the
                    // response body as text.
                    var result = new CordovaFileUploadResult(fileInfo.Length, (int)responseMessage.StatusCode, response);
                    invocator.Success(result);
                }

                return;
            }

            // A faulted post is logged and reported as ConnectionError with 400.
            if (uploadTask.Exception != null)
            {
                this.Logger.LogException(uploadTask.Exception);
            }

            ReportCordovaError(localFileName, address, invocator, CordovaFileTransferError.ConnectionError, 400);
        }

        /// <summary>
        /// Copies each pair into the header collection; a null source or target adds nothing, and a
        /// header the collection rejects throws to the caller.
        /// </summary>
        private static void InitializeHttpHeaders(IDictionary<string, string> headers, HttpHeaders httpHeadersCollection)
        {
            if (headers != null && httpHeadersCollection != null)
            {
                foreach (var header in headers)
                {
                    httpHeadersCollection.Add(header.Key, header.Value);
                }
            }
        }

        private static void InitializeWebClientParams(IDictionary<string, string> @params, System.Collections.Specialized.NameValueCollection paramsCollection)
        {
            if (@params != null && paramsCollection != null)
            {
                foreach (var header in @params)
                {
                    paramsCollection.Add(header.Key, header.Value);
                }
            }
        }

        private static bool ValidateAddress(string address)
        {
            Uri uri;
            return Uri.TryCreate(address, UriKind.Absolute, out uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Every report uses the plugin's Error status with a FileTransferError holding the Cordova
        /// code, both paths and the HTTP status.
        /// </summary>
        private static void ReportCordovaError(string localFullFileName, string address, CallbackInvocator invocator, int cordovaError, int httpStatus)
        {
            var fileTransferError = new CordovaFileTransferError(cordovaError, localFullFileName, address, httpStatus);
            invocator.Error(CordovaPluginResultStatus.Error, fileTransferError);
        }
    }
}
