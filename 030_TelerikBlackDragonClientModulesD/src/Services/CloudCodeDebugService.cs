/*
 * Manages cloud code debug sessions keyed by API key, pairing a remote session with a local UI
 * wrapper. Each remote call resolves a debug handler from the current Everlive account, builds a
 * request from it and awaits the result. Starting a session requests it remotely, turns the
 * returned URL into a websocket address, stores the wrapper in a concurrent dictionary and shows
 * it. Stopping disposes the local wrapper before the remote stop, and SessionsChanged fires only
 * when a wrapper is actually added or removed.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.Everlive.Sdk.Core.Facades;
using Telerik.Everlive.Sdk.Core.Handlers.Metadata;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Services
{
    [Export(typeof(ICloudCodeDebugService))]
    public class CloudCodeDebugService : ICloudCodeDebugService
    {
        const string WebSocketUrlFormat = "ws={0}ws";

        /// <summary>
        /// Holds at most one wrapper per API key; HasActiveSession reports only this local state,
        /// not the remote one.
        /// </summary>
        readonly ConcurrentDictionary<string, DebugSessionUIWrapper> activeSessions
            = new ConcurrentDictionary<string, DebugSessionUIWrapper>();

        public event EventHandler SessionsChanged;

        [Import]
        public ICloudCodeDebugViewFactory CloudCodeDebugViewFactory { get; set; }

        [Import]
        public EverliveConnectionProvider EverliveConnectionProvider { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        public async Task StartSessionAsync(string apiKey)
        {
            var session = await this.ExecuteCloudCodeOperation(apiKey,
                (handler) => handler.StartSession()).OnDefaultScheduler();

            var cloudCodeDebugSession = new DebugSessionUIWrapper(this.CloudCodeDebugViewFactory, FormatWebSocketUrl(session.Url), this.SynchronizationContext);
            this.AddSession(apiKey, cloudCodeDebugSession);
            cloudCodeDebugSession.Show();
        }

        public async Task StopSessionAsync(string apiKey)
        {
            // The local wrapper is removed first, so it is gone even if the remote stop request
            // throws.
            this.DisposeAndRemoveSession(apiKey);
            await this.ExecuteCloudCodeOperation(apiKey,
                (handler) => handler.StopSession()).OnDefaultScheduler();
        }

        public async Task RestartSessionAsync(string apiKey)
        {
            await this.ExecuteCloudCodeOperation(apiKey,
                (handler) => handler.RestartSession()).OnDefaultScheduler();
        }

        public async Task ShowActiveSessionAsync(string apiKey)
        {
            var hasSession = await this.HasRemoteSession(apiKey);
            DebugSessionUIWrapper session;
            if (hasSession && this.activeSessions.TryGetValue(apiKey, out session))
            {
                // The remote session may exist while no local wrapper does; that case starts a
                // new session below.
                session.Show();
            }
            else
            {
                // Clears any leftover wrapper so the TryAdd inside StartSessionAsync finds the key
                // free.
                this.DisposeAndRemoveSession(apiKey);
                await this.StartSessionAsync(apiKey);
            }
        }

        /// <summary>
        /// Probes the remote session by requesting it; the result is discarded and only success
        /// matters.
        /// </summary>
        async Task<bool> HasRemoteSession(string apiKey)
        {
            var hasSession = false;
            try
            {
                await this.ExecuteCloudCodeOperation(apiKey,
                (handler) => handler.GetSession()).OnDefaultScheduler();
                hasSession = true;
            }
            catch
            {
            }

            return hasSession;
        }

        public bool HasActiveSession(string apiKey)
        {
            return this.activeSessions.ContainsKey(apiKey);
        }

        /// <summary>
        /// The account is fetched again on every call, so each operation uses whichever account is
        /// current at that moment.
        /// </summary>
        async Task<DebugCloudCodeHandler> GetDebugCloudCodeHandler(string apiKey)
        {
            var currentEverliveAccount = await this.EverliveConnectionProvider.GetEverliveAccount();
            return currentEverliveAccount.WorkWith().Application(apiKey).CloudCode().Debug();
        }

        /// <summary>
        /// Shared path for every remote call: the factory picks which request to build from the
        /// handler, and its exceptions reach the caller.
        /// </summary>
        async Task<T> ExecuteCloudCodeOperation<T>(string apiKey, Func<DebugCloudCodeHandler, GenericRequestFacade<T>> requestFactory)
        {
            var debugCloudCodeHandler = await this.GetDebugCloudCodeHandler(apiKey);
            var request = requestFactory(debugCloudCodeHandler);

            var result = await request.ExecuteAsync();

            return result;
        }

        /// <summary>
        /// Keeps only host and path, so scheme, port and query are dropped; for a URL with host h
        /// and path /p, "h/p" is inserted into WebSocketUrlFormat.
        /// </summary>
        static string FormatWebSocketUrl(string url)
        {
            var startSessionUri = new Uri(url);
            var host = startSessionUri.Host + startSessionUri.AbsolutePath;
            return string.Format(WebSocketUrlFormat, host);
        }

        void AddSession(string apiKey, DebugSessionUIWrapper session)
        {
            // If the key is already present, TryAdd returns false, the existing wrapper stays and
            // no event is raised.
            if (this.activeSessions.TryAdd(apiKey, session))
            {
                this.RaiseSessionsChanged();
            }
        }

        void DisposeAndRemoveSession(string apiKey)
        {
            DebugSessionUIWrapper session;
            if (this.activeSessions.TryRemove(apiKey, out session))
            {
                session.Dispose();
                this.RaiseSessionsChanged();
            }
        }

        void RaiseSessionsChanged()
        {
            // Copying the delegate first means a handler removed after the null check cannot cause
            // a null invocation.
            var handler = this.SessionsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
