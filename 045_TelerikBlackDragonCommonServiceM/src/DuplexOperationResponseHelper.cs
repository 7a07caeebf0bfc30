/*
 * Writes and reads the exception entries of a duplex operation response dictionary. SetException
 * stores the exception under "Exception" and its type as "FullName,AssemblyName" under
 * "ExceptionType". TryGetException reads the JSON form back and deserializes it to that type if it
 * resolves to an Exception subtype, otherwise to plain Exception. A response is successful when it
 * has neither an "Exception" nor a "Canceled" key.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    public static class DuplexOperationResponseHelper
    {
        public static bool TryGetException(IDictionary<string, JToken> response, out Exception exception)
        {
            object serializedException;

            if (response.TryGetValueAndCast("Exception", out serializedException))
            {
                var serializedExceptionString = serializedException.ToString();
                var exceptionType = DuplexOperationResponseHelper.GetSerializedExceptionType(response, serializedException);

                exception = (Exception)JsonConvert.DeserializeObject(serializedExceptionString, exceptionType);

                return true;
            }

            exception = null;
            return false;
        }

        public static void SetException(IDictionary<string, object> response, Exception exception)
        {
            // Dictionary Add throws if a key is already present, so this can run at most once per
            // response.
            response.Add("Exception", exception);

            var exceptionType = exception.GetType();
            var fullSerializedExceptionType = string.Join(",", new[] { exceptionType.FullName, exceptionType.Assembly.GetName().Name });
            response.Add("ExceptionType", fullSerializedExceptionType);
        }

        private static Type GetSerializedExceptionType(IDictionary<string, JToken> response, dynamic serializedException)
        {
            // The serialized ClassName is used only when no ExceptionType entry exists. GetType
            // returns null instead of throwing for a name it cannot resolve, and the check below
            // then falls back to Exception.
            var exceptionType = serializedException.ClassName;

            JToken exceptionTypeToken;
            if (response.TryGetValue("ExceptionType", out exceptionTypeToken))
            {
                exceptionType = exceptionTypeToken.ToString();
            }

            exceptionType = Type.GetType(exceptionType, throwOnError: false);

            if (exceptionType == null || !typeof(Exception).IsAssignableFrom(exceptionType))
            {
                exceptionType = typeof(Exception);
            }

            return exceptionType;
        }

        public static bool IsResponseSuccessful(IDictionary<string, object> response)
        {
            return !response.ContainsKey("Exception") && !response.ContainsKey("Canceled");
        }
    }
}
