/*
 * Wraps a SignalR IConnection and forwards each IConnection member to the wrapped connection,
 * except OnError, which does nothing. Errors reach the inner connection's OnError only through the
 * extra OnResilientError method. Layers that report failures through IConnection.OnError therefore
 * do not change the inner connection, while code that holds this wrapper decides which errors to
 * pass on. Setters write straight through, so state such as MessageId or GroupsToken lives only in
 * the inner connection.
 */
namespace Telerik.BlackDragon.Client.ServerClient.Duplex
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using Microsoft.AspNet.SignalR.Client;
    using Microsoft.AspNet.SignalR.Client.Http;
    using Microsoft.AspNet.SignalR.Client.Transports;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Threading.Tasks;

    public class ResilientConnectionWrapper : IConnection
    {
        /// <summary>
        /// The connection that receives every forwarded call. No other state is kept here.
        /// </summary>
        private readonly IConnection innerConneciton;

        public ResilientConnectionWrapper(IConnection connection)
        {
            this.innerConneciton = connection;
        }

        /// <summary>
        /// Returns the inner connection's dictionary, so items added through the wrapper are seen
        /// by both.
        /// </summary>
        public IDictionary<string, object> Items
        {
            get { return this.innerConneciton.Items; }
        }

        public string ConnectionToken
        {
            get { return this.innerConneciton.ConnectionToken; }
        }

        public JsonSerializer JsonSerializer
        {
            get { return this.innerConneciton.JsonSerializer; }
        }

        /// <summary>
        /// Writes through to the inner connection, which keeps the single copy of the keep-alive
        /// settings.
        /// </summary>
        public KeepAliveData KeepAliveData
        {
            get
            {
                return this.innerConneciton.KeepAliveData;
            }
            set
            {
                this.innerConneciton.KeepAliveData = value;
            }
        }

        public IClientTransport Transport
        {
            get { return this.innerConneciton.Transport; }
        }

        public IDictionary<string, string> Headers
        {
            get { return this.innerConneciton.Headers; }
        }

        public string Url
        {
            get { return this.innerConneciton.Url; }
        }

        public string ConnectionId
        {
            get { return this.innerConneciton.ConnectionId; }
        }

        /// <summary>
        /// The wrapper holds no copy, so a value set here is the one the inner connection uses when
        /// it resumes receiving messages.
        /// </summary>
        public string MessageId
        {
            get
            {
                return this.innerConneciton.MessageId;
            }
            set
            {
                this.innerConneciton.MessageId = value;
            }
        }

        public ICredentials Credentials
        {
            get
            {
                return this.innerConneciton.Credentials;
            }
            set
            {
                this.innerConneciton.Credentials = value;
            }
        }

        public string QueryString
        {
            get { return this.innerConneciton.QueryString; }
        }

        /// <summary>
        /// Like MessageId, the groups token is read from and stored on the inner connection only.
        /// </summary>
        public string GroupsToken
        {
            get
            {
                return this.innerConneciton.GroupsToken;
            }
            set
            {
                this.innerConneciton.GroupsToken = value;
            }
        }

        /// <summary>
        /// Replacing the container here replaces it on the inner connection, which then sends the
        /// new container's cookies on later requests.
        /// </summary>
        public CookieContainer CookieContainer
        {
            get
            {
                return this.innerConneciton.CookieContainer;
            }
            set
            {
                this.innerConneciton.CookieContainer = value;
            }
        }

        public ConnectionState State
        {
            get { return this.innerConneciton.State; }
        }

        /// <summary>
        /// Returns the inner connection's result, which is true only when that connection was in
        /// oldState and moved to newState.
        /// </summary>
        public bool ChangeState(ConnectionState oldState, ConnectionState newState)
        {
            return this.innerConneciton.ChangeState(oldState, newState);
        }

        public void Stop()
        {
            this.innerConneciton.Stop();
        }

        public void Disconnect()
        {
            this.innerConneciton.Disconnect();
        }

        public Task Send(string data)
        {
            return this.innerConneciton.Send(data);
        }

        public void OnReceived(JToken data)
        {
            this.innerConneciton.OnReceived(data);
        }

        /// <summary>
        /// Errors reported through IConnection.OnError end here and do not reach the inner
        /// connection.
        /// </summary>
        public void OnError(Exception ex)
        {
        }

        public void OnReconnecting()
        {
            this.innerConneciton.OnReconnecting();
        }

        public void OnReconnected()
        {
            this.innerConneciton.OnReconnected();
        }

        public void OnConnectionSlow()
        {
            this.innerConneciton.OnConnectionSlow();
        }

        public void PrepareRequest(IRequest request)
        {
            this.innerConneciton.PrepareRequest(request);
        }

        public void Trace(TraceLevels level, string format, params object[] args)
        {
            this.innerConneciton.Trace(level, format, args);
        }

        /// <summary>
        /// Protocol, TransportConnectTimeout and ReconnectWindow read and write the inner
        /// connection's values.
        /// </summary>
        public Version Protocol
        {
            get { return this.innerConneciton.Protocol; }
            set { this.innerConneciton.Protocol = value; }
        }

        public TimeSpan TransportConnectTimeout
        {
            get { return this.innerConneciton.TransportConnectTimeout; }
            set { this.innerConneciton.TransportConnectTimeout = value; }
        }

        public TimeSpan TotalTransportConnectTimeout
        {
            get { return this.innerConneciton.TotalTransportConnectTimeout; }
        }

        public TimeSpan ReconnectWindow
        {
            get { return this.innerConneciton.ReconnectWindow; }
            set { this.innerConneciton.ReconnectWindow = value; }
        }

        public DateTime LastMessageAt
        {
            get { return this.innerConneciton.LastMessageAt; }
        }

        public DateTime LastActiveAt
        {
            get { return this.innerConneciton.LastActiveAt; }
        }

        public X509CertificateCollection Certificates
        {
            get { return this.innerConneciton.Certificates; }
        }

        public IWebProxy Proxy
        {
            get { return this.innerConneciton.Proxy; }
            set { this.innerConneciton.Proxy = value; }
        }

        /// <summary>
        /// Stops the inner connection with the given error.
        /// </summary>
        public void Stop(Exception error)
        {
            this.innerConneciton.Stop(error);
        }

        public void MarkLastMessage()
        {
            this.innerConneciton.MarkLastMessage();
        }

        public void MarkActive()
        {
            this.innerConneciton.MarkActive();
        }

        /// <summary>
        /// The only path from this wrapper to the inner connection's OnError.
        /// </summary>
        public void OnResilientError(Exception error)
        {
            this.innerConneciton.OnError(error);
        }
    }
}
