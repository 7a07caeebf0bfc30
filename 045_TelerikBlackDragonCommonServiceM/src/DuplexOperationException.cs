/*
 * Defines an exception for duplex operations that can carry an optional operation descriptor. When
 * a descriptor is set, ToString puts the descriptor, serialized as JSON, ahead of the usual
 * exception text.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    public class DuplexOperationException : Exception
    {
        public object OperationDescriptor { get; private set; }

        public DuplexOperationException(string message)
            : base(message)
        {
        }

        public DuplexOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public DuplexOperationException(string message, object operationDescriptor, Exception innerException)
            : base(message, innerException)
        {
            this.OperationDescriptor = operationDescriptor;
        }

        public override string ToString()
        {
            // Only the three-argument constructor sets the descriptor. Exceptions built with
            // either of the other constructors print just the base text.
            if (this.OperationDescriptor != null)
            {
                return "Operation Descriptor: " + Newtonsoft.Json.JsonConvert.SerializeObject(this.OperationDescriptor) + Environment.NewLine + base.ToString();
            }

            return base.ToString();
        }
    }
}
