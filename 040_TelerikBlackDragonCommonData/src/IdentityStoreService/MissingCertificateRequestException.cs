/*
 * Exception for a certificate whose request cannot be found; it formats the subject into its
 * message and keeps the subject in a property that survives serialization.
 */
using System;
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.IdentityStoreService
{
    [Serializable]
    [MessageAsReason]
    public class MissingCertificateRequestException : Exception
    {
        private const string MessageFormat = "No certificate request found for certificate with subject {0}.";

        public string Subject { get; private set; }

        public MissingCertificateRequestException(string subject)
            : base(string.Format(MessageFormat, subject))
        {
            Subject = subject;
        }

        protected MissingCertificateRequestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the value stored under the same key that GetObjectData writes, so renaming one
            // key without the other breaks deserialization.
            Subject = info.GetString("Subject");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Subject", Subject);
        }
    }
}
