// Stand-in for the backend data service SDK: handlers that build the metadata requests, one route segment each
// (Metadata/Applications/{id}/Types/{id}/Fields, .../CloudCode, .../CloudCodeLog, {apiKey}/CloudCode/Debug/Session).
using System;
using System.Collections.Generic;
using System.Net.Http;
using Telerik.Everlive.Sdk.Core.Facades;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.Everlive.Sdk.Core.Handlers.Metadata
{
    public abstract class HandlerBase
    {
        protected HandlerBase(EverliveAccountSettings settings, string path)
        {
            this.Settings = settings;
            this.Path = path;
        }

        protected EverliveAccountSettings Settings { get; private set; }

        protected string Path { get; private set; }

        protected GenericRequestFacade<T> Request<T>(HttpMethod method, string subPath = null, object body = null)
        {
            var path = string.IsNullOrEmpty(subPath) ? this.Path : this.Path + "/" + subPath;
            return new GenericRequestFacade<T>(this.Settings, method, path, body);
        }
    }

    public class AccountHandler : HandlerBase
    {
        public AccountHandler(EverliveAccountSettings settings)
            : base(settings, "Metadata/Applications")
        {
        }

        public ApplicationsHandler Applications()
        {
            return new ApplicationsHandler(this.Settings, this.Path);
        }

        public ApplicationHandler Application(Guid applicationId)
        {
            return new ApplicationHandler(this.Settings, this.Path + "/" + applicationId);
        }

        /// <summary>
        /// The application whose API key is given; its routes start with the key.
        /// </summary>
        public ApplicationHandler Application(string apiKey)
        {
            return new ApplicationHandler(this.Settings, apiKey);
        }
    }

    public class ApplicationsHandler : HandlerBase
    {
        public ApplicationsHandler(EverliveAccountSettings settings, string path)
            : base(settings, path)
        {
        }

        public GenericRequestFacade<Application> GetById(Guid applicationId)
        {
            return this.Request<Application>(HttpMethod.Get, applicationId.ToString());
        }
    }

    public class ApplicationHandler : HandlerBase
    {
        public ApplicationHandler(EverliveAccountSettings settings, string path)
            : base(settings, path)
        {
        }

        public ItemsHandler<ContentType> Types()
        {
            return new ItemsHandler<ContentType>(this.Settings, this.Path + "/Types");
        }

        public TypeHandler Type(Guid typeId)
        {
            return new TypeHandler(this.Settings, this.Path + "/Types/" + typeId);
        }

        public ItemsHandler<CloudCodeLog> CloudCodeLog()
        {
            return new ItemsHandler<CloudCodeLog>(this.Settings, this.Path + "/CloudCodeLog");
        }

        public ApplicationCloudCodeHandler CloudCode()
        {
            return new ApplicationCloudCodeHandler(this.Settings, this.Path + "/CloudCode");
        }
    }

    public class ItemsHandler<T> : HandlerBase
    {
        public ItemsHandler(EverliveAccountSettings settings, string path)
            : base(settings, path)
        {
        }

        public GenericRequestFacade<IEnumerable<T>> GetAll()
        {
            return this.Request<IEnumerable<T>>(HttpMethod.Get);
        }

        /// <summary>
        /// Deletes every item; the answer is the number deleted.
        /// </summary>
        public GenericRequestFacade<int> DeleteAll()
        {
            return this.Request<int>(HttpMethod.Delete);
        }
    }

    public class TypeHandler : HandlerBase
    {
        public TypeHandler(EverliveAccountSettings settings, string path)
            : base(settings, path)
        {
        }

        public ItemsHandler<Field> Fields()
        {
            return new ItemsHandler<Field>(this.Settings, this.Path + "/Fields");
        }

        public TypeCloudCodeHandler CloudCode()
        {
            return new TypeCloudCodeHandler(this.Settings, this.Path + "/CloudCode");
        }
    }

    public class TypeCloudCodeHandler : HandlerBase
    {
        public TypeCloudCodeHandler(EverliveAccountSettings settings, string path)
            : base(settings, path)
        {
        }

        public GenericRequestFacade<string> GetCloudCode()
        {
            return this.Request<string>(HttpMethod.Get);
        }

        public GenericRequestFacade<int> SetCloudCode(string content)
        {
            return this.Request<int>(HttpMethod.Put, null, new { Code = content });
        }
    }

    public class ApplicationCloudCodeHandler : HandlerBase
    {
        public ApplicationCloudCodeHandler(EverliveAccountSettings settings, string path)
            : base(settings, path)
        {
        }

        public DebugCloudCodeHandler Debug()
        {
            return new DebugCloudCodeHandler(this.Settings, this.Path + "/Debug/Session");
        }
    }

    /// <summary>
    /// The application's cloud code debug session: start (POST), read (GET), restart (PUT) and stop (DELETE).
    /// </summary>
    public class DebugCloudCodeHandler : HandlerBase
    {
        public DebugCloudCodeHandler(EverliveAccountSettings settings, string path)
            : base(settings, path)
        {
        }

        public GenericRequestFacade<DebugSession> StartSession()
        {
            return this.Request<DebugSession>(HttpMethod.Post);
        }

        public GenericRequestFacade<DebugSession> GetSession()
        {
            return this.Request<DebugSession>(HttpMethod.Get);
        }

        public GenericRequestFacade<DebugSession> RestartSession()
        {
            return this.Request<DebugSession>(HttpMethod.Put);
        }

        public GenericRequestFacade<int> StopSession()
        {
            return this.Request<int>(HttpMethod.Delete);
        }
    }
}
