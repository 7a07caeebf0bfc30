using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    /// <summary>
    /// Base of the proxies DynamicProxyFactory builds. Each operation descriptor the interceptor
    /// hands over is sent through the target; when it awaits a reply it carries an operation id,
    /// and the response with that id completes its task (result, exception or cancellation).
    /// </summary>
    public abstract class ProxyBase<T>
    {
        private readonly ConcurrentDictionary<string, object> pendingOperations = new ConcurrentDictionary<string, object>();

        protected ProxyBase(T target)
        {
            this.Target = target;
        }

        protected T Target { get; private set; }

        /// <summary>
        /// The completion source is null for void operations, which expect no reply.
        /// </summary>
        public void SendAsync(object operationDescriptor, object taskCompletionSource)
        {
            if (taskCompletionSource != null)
            {
                var operationId = Guid.NewGuid().ToString();
                ((IDictionary<string, object>)operationDescriptor)[DuplexResponseConstants.OperationIdKey] = operationId;
                this.pendingOperations[operationId] = taskCompletionSource;
            }

            this.Send(operationDescriptor);
        }

        protected abstract void Send(object operationDescriptor);

        /// <summary>
        /// A response whose operation id is unknown (or already answered) is ignored.
        /// </summary>
        protected void OnResponse(IDictionary<string, JToken> response)
        {
            JToken operationId;
            object taskCompletionSource;
            if (!response.TryGetValue(DuplexResponseConstants.OperationIdKey, out operationId) || !this.pendingOperations.TryRemove(operationId.ToString(), out taskCompletionSource))
            {
                return;
            }

            dynamic completion = taskCompletionSource;
            Exception exception;
            if (DuplexOperationResponseHelper.TryGetException(response, out exception))
            {
                completion.TrySetException(exception);
            }
            else if (response.ContainsKey(DuplexResponseConstants.CanceledKey))
            {
                completion.TrySetCanceled();
            }
            else
            {
                var resultType = taskCompletionSource.GetType().GetGenericArguments()[0];
                JToken result;
                var value = response.TryGetValue(DuplexResponseConstants.ResultKey, out result) ? result.ToObject(resultType) : null;
                taskCompletionSource.GetType().GetMethod("TrySetResult").Invoke(taskCompletionSource, new[] { value });
            }
        }
    }
}
