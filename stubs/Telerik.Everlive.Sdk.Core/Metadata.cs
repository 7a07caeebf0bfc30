// Stand-in for the backend data service SDK: the metadata model (applications, content types, fields, cloud code
// log entries, debug sessions) as the data navigator reads it.
using System;

namespace Telerik.Everlive.Sdk.Core.Model.System.Metadata
{
    public enum ObjectKind
    {
        Table,
        SystemType,

        /// <summary>
        /// The built-in types (Users, Files) are system types.
        /// </summary>
        Type = SystemType
    }

    public enum FieldDataType
    {
        Unknown,
        Text,
        Number,
        Date,
        YesNo,
        File,
        GeoPoint,
        Object,
        RelatedData
    }

    public enum EventType
    {
        Unknown,
        BeforeCreate,
        AfterCreate,
        BeforeRead,
        AfterRead,
        BeforeUpdate,
        AfterUpdate,
        BeforeDelete,
        AfterDelete
    }

    public enum ResultType
    {
        Unknown,
        Success,
        Error
    }

    public class Application
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string APIKey { get; set; }
    }

    public class ContentType
    {
        public Guid Id { get; set; }

        public Guid ApplicationId { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public ObjectKind Kind { get; set; }
    }

    public class Field
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public FieldDataType DataType { get; set; }
    }

    public class CloudCodeLog
    {
        public DateTime RequestDate { get; set; }

        public EventType EventType { get; set; }

        public ResultType ResultType { get; set; }

        public string ConsoleOutput { get; set; }
    }

    public class DebugSession
    {
        /// <summary>
        /// Address of the session's debugger endpoint.
        /// </summary>
        public string Url { get; set; }
    }
}
