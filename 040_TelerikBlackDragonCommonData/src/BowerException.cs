/*
 * Carries a failure's error text as the exception message and its captured output in Output, and
 * keeps both when the exception is serialized and restored.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data {
    [Serializable]
    public class BowerException : Exception {
        public string Output { get; private set; }

        public BowerException(string errors, string output)
                : base(errors) {
            this.Output = output;
        }

        protected BowerException(SerializationInfo info, StreamingContext context)
                : base(info, context) {
            // Reads the value that GetObjectData stored under the key "Output".
            this.Output = info.GetString("Output");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("Output", this.Output);
        }
    }
}
