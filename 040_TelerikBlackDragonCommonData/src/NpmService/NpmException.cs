/*
 * Exception carrying npm's error text as its message and its output as Output. GetObjectData
 * writes Output under the key "Output" and the protected constructor reads it back under the same
 * key, so both must change together.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.NpmService
{
    [Serializable]
    public class NpmException : Exception
    {
        public NpmException(string errors, string output) : base(errors)
        {
            this.Output = output;
        }

        protected NpmException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.Output = info.GetString("Output");
        }

        public string Output { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Output", this.Output);
        }
    }
}
