/*
 * Turns BouncyCastle key and certificate objects into PEM text and back. Encode writes one object
 * through a PemWriter into a string. TryDecode reads the first PEM object from the text and keeps
 * it only when it is of the requested type.
 */
namespace Telerik.BlackDragon.Common.Cryptography
{
    using System;
    using System.IO;
    using Org.BouncyCastle.OpenSsl;

    /// <summary>
    /// Writes and reads keys and certificates in PEM text.
    /// </summary>
    public static class PemHelper
    {
        public static string Encode(object value)
        {
            using (var writer = new StringWriter())
            {
                var pemWriter = new PemWriter(writer);
                pemWriter.WriteObject(value);
                // Flushes the underlying writer so all written text is in the StringWriter before
                // ToString reads it.
                pemWriter.Writer.Flush();
                return writer.ToString();
            }
        }

        /// <summary>
        /// False when the text holds no PEM object of type T.
        /// </summary>
        public static bool TryDecode<T>(string pem, out T value)
            where T : class
        {
            value = null;
            if (string.IsNullOrEmpty(pem))
            {
                return false;
            }

            try
            {
                using (var reader = new StringReader(pem))
                {
                    // Only the first object in the text is read. Text with no object, or with an
                    // object of another type, ends as null through the as cast, so the result is
                    // false rather than an exception.
                    value = new PemReader(reader).ReadObject() as T;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is ArgumentException)
            {
                // Malformed text surfaces as one of these exceptions and is reported as false; any
                // other exception type propagates to the caller.
                value = null;
            }

            return value != null;
        }
    }
}
