/*
 * Tests the dynamic proxy that turns calls on a contract interface into operation descriptors and
 * completes the returned tasks from later responses. ListProxy stands in for the connection: Send
 * appends each descriptor to a list the test inspects, and Receive feeds a response dictionary
 * back through OnResponse as a JObject. Each test matches a response to its call by copying the
 * operation id out of the sent descriptor, then checks success, failure or cancellation on the
 * task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Common.ServiceModel.Http.Duplex;
using Xunit;

namespace Telerik.BlackDragon.Tests.ServiceModel
{
    public class DuplexProxyTests
    {
        /// <summary>
        /// The contract covers each return shape: a task with a result, a plain task, a void call
        /// and a synchronous value, which the proxy refuses with InvalidOperationException.
        /// </summary>
        public interface ICalculatorSession
        {
            Task<int> Add(int a, int b);

            Task Reset();

            void Log(string text);

            int Peek();
        }

        /// <summary>
        /// A proxy whose target is a list standing for the connection: sent descriptors land in it.
        /// </summary>
        public class ListProxy : ProxyBase<List<IDictionary<string, object>>>
        {
            public ListProxy(List<IDictionary<string, object>> sent)
                : base(sent)
            {
            }

            /// <summary>
            /// Not part of the contract, so calling it on the proxy returns this value and sends
            /// nothing.
            /// </summary>
            public virtual string Name()
            {
                return "local";
            }

            public void Receive(IDictionary<string, object> response)
            {
                this.OnResponse(JObject.FromObject(response));
            }

            /// <summary>
            /// The cast relies on the proxy building each descriptor as an IDictionary&lt;string,
            /// object&gt;; any other shape would throw here.
            /// </summary>
            protected override void Send(object operationDescriptor)
            {
                this.Target.Add((IDictionary<string, object>)operationDescriptor);
            }
        }

        private static ICalculatorSession CreateProxy(List<IDictionary<string, object>> sent)
        {
            // The generic arguments name the base proxy class, the contract it implements and the
            // target type handed to its constructor.
            return DynamicProxyFactory.CreateProxy<ListProxy, ICalculatorSession, List<IDictionary<string, object>>>(sent);
        }

        [Fact]
        public void ContractCallsAreSentAsDescriptorsAndCompletedByTheirResponse()
        {
            var sent = new List<IDictionary<string, object>>();
            var proxy = CreateProxy(sent);

            var sum = proxy.Add(2, 3);

            var descriptor = Assert.Single(sent);
            Assert.Equal("Add", descriptor["MethodName"]);
            // Arguments are keyed by parameter name, not by position.
            Assert.Equal(new Dictionary<string, object> { { "a", 2 }, { "b", 3 } }, descriptor["Arguments"]);
            // The task stays pending until a response carrying the same operation id arrives.
            Assert.False(sum.IsCompleted);

            ((ListProxy)proxy).Receive(new Dictionary<string, object> { { DuplexResponseConstants.OperationIdKey, descriptor[DuplexResponseConstants.OperationIdKey] }, { DuplexResponseConstants.ResultKey, 5 } });
            Assert.Equal(5, sum.Result);
        }

        [Fact]
        public void ProxyMembersRunAndVoidCallsExpectNoReply()
        {
            var sent = new List<IDictionary<string, object>>();
            var proxy = CreateProxy(sent);

            Assert.Equal("local", ((ListProxy)proxy).Name());
            Assert.Empty(sent);

            proxy.Log("x");
            // A void call is sent without an operation id, so no response is awaited for it.
            Assert.False(Assert.Single(sent).ContainsKey(DuplexResponseConstants.OperationIdKey));
            Assert.Throws<InvalidOperationException>(() => proxy.Peek());
        }

        [Fact]
        public void FailedAndCanceledResponsesFaultOrCancelTheTask()
        {
            var sent = new List<IDictionary<string, object>>();
            var proxy = CreateProxy(sent);
            var reset = proxy.Reset();
            var sum = proxy.Add(1, 1);

            // SetException stores the exception in the response; the proxy then rebuilds it with
            // the same type and message, and IsResponseSuccessful reports false.
            var failure = new Dictionary<string, object> { { DuplexResponseConstants.OperationIdKey, sent[0][DuplexResponseConstants.OperationIdKey] } };
            DuplexOperationResponseHelper.SetException(failure, new PaymentRequiredException("unpaid"));
            Assert.False(DuplexOperationResponseHelper.IsResponseSuccessful(failure));
            ((ListProxy)proxy).Receive(failure);
            // Wait wraps the fault in AggregateException; the inner exception is the one set on
            // the response.
            var exception = Assert.Throws<AggregateException>(() => reset.Wait()).InnerException;
            Assert.IsType<PaymentRequiredException>(exception);
            Assert.Equal("unpaid", exception.Message);

            ((ListProxy)proxy).Receive(new Dictionary<string, object> { { DuplexResponseConstants.OperationIdKey, sent[1][DuplexResponseConstants.OperationIdKey] }, { DuplexResponseConstants.CanceledKey, true } });
            Assert.True(sum.IsCanceled);
        }
    }
}
