/*
 * Exception raised when a binary upload cannot be verified; each public constructor starts the
 * message with the fixed verification text, and one of them appends detail with the password
 * masked.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.ITMSTransporterService
{
    [Serializable]
    public class ITunesHandlerResultException : Exception
    {
        private const string ITunesResultExceptionMesssage = "Cannot verify binary upload. Visit https://itunesconnect.apple.com/ "
                                                             + "to verify that your application is in the Upload Received or Waiting for Review state.";

        public ITunesHandlerResultException()
            : base(ITunesResultExceptionMesssage)
        {
        }

        public ITunesHandlerResultException(Exception innerException)
            : base(ITunesResultExceptionMesssage, innerException)
        {
        }

        /// <summary>
        /// The detail text passes through HidePass before it becomes part of the base message.
        /// </summary>
        public ITunesHandlerResultException(string message, string userPass)
            : base(ITunesResultExceptionMesssage + Environment.NewLine + HidePass(message, userPass))
        {
        }

        protected ITunesHandlerResultException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private static string HidePass(string message, string userPass)
        {
            const char MaskCharacter = '*';
            // The raw password is replaced first and then its URI-escaped form, each by a mask as
            // long as the raw password; for the password "a b", both "a b" and "a%20b" become
            // "***".
            var escapedPass = Uri.EscapeDataString(userPass); // The password could be provided in 'escaped' form
            var maskString = new string(Enumerable.Repeat(MaskCharacter, userPass.Length).ToArray());

            return message.Replace(userPass, maskString)
                          .Replace(escapedPass, maskString);
        }
    }
}
