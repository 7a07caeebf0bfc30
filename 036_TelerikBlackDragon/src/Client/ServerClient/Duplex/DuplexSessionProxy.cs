namespace Telerik.BlackDragon.Client.ServerClient.Duplex
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AspNet.SignalR.Client;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;

    /// <summary>
    /// The client end of a duplex session: calls on the session contract go to the server as JSON
    /// operation descriptors over the connection; the server's messages either answer such a call
    /// (they carry its operation id) or call the callback (they carry a method name), whose result
    /// is sent back under the same operation id.
    /// </summary>
    public class DuplexSessionProxy<TCallback> : ProxyBase<TCallback>
    {
        private const string MethodNameKey = "MethodName";
        private const string ArgumentsKey = "Arguments";

        private readonly Connection connection;

        public DuplexSessionProxy(Connection connection, TCallback callback)
            : base(callback)
        {
            this.connection = connection;
            this.connection.Received += this.OnReceived;
        }

        public virtual void Close()
        {
            this.connection.Received -= this.OnReceived;
            this.connection.Stop();
        }

        protected override void Send(object operationDescriptor)
        {
            this.connection.Send(JsonConvert.SerializeObject(operationDescriptor));
        }

        private void OnReceived(string data)
        {
            var message = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(data);
            JToken methodName;
            if (!message.TryGetValue(MethodNameKey, out methodName))
            {
                this.OnResponse(message);
                return;
            }

            var method = typeof(TCallback).GetMethod(methodName.ToString());
            JToken arguments;
            message.TryGetValue(ArgumentsKey, out arguments);
            var values = method.GetParameters()
                .Select(parameter => arguments == null || arguments[parameter.Name] == null ? null : arguments[parameter.Name].ToObject(parameter.ParameterType))
                .ToArray();

            var response = new Dictionary<string, object>();
            try
            {
                response[DuplexResponseConstants.ResultKey] = method.Invoke(this.Target, values);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                DuplexOperationResponseHelper.SetException(response, ex.InnerException);
            }

            JToken operationId;
            if (message.TryGetValue(DuplexResponseConstants.OperationIdKey, out operationId))
            {
                response[DuplexResponseConstants.OperationIdKey] = operationId.ToString();
                this.Send(response);
            }
        }
    }
}
