/*
 * Holds the fixed key names for duplex responses: an operation's id, its result, whether it was
 * canceled, and an exception with its type.
 */
namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    using System;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public static class DuplexResponseConstants
    {
        public const string OperationIdKey = "OperationId";
        public const string ResultKey = "Result";
        public const string CanceledKey = "Canceled";
        public const string ExceptionKey = "Exception";
        public const string ExceptionTypeKey = "ExceptionType";
    }
}
