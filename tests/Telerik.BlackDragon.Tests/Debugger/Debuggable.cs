using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using Xunit;

namespace Telerik.BlackDragon.Tests.Debugger
{
    /// <summary>
    /// An app view on a device that hands out the given connection for a debug session of the given type
    /// (integrated unless set), with the front end's locations that a platform gives it.
    /// </summary>
    internal class Debuggable : IRemoteDebuggable
    {
        private readonly IConnection connection;

        public Debuggable(IConnection connection, DevicePlatform platform, ProjectFramework framework)
        {
            this.connection = connection;
            this.Platform = platform;
            this.Framework = framework;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string ApplicationIdentifier => "org.example.app";

        public string Title => "app";

        public Uri Location => null;

        public string PageIdentifier => "1";

        public DevicePlatform Platform { get; }

        public ProjectFramework Framework { get; }

        public string LocationPrefix { get; set; }

        public string FrontendStartupAddress { get; set; }

        public string ResourcesRelativePath { get; set; }

        public string AdditionalFilesRelativePath { get; set; }

        public DebuggerType DebuggerType { get; set; } = DebuggerType.Integrated;

        public Task<IConnection> BeginDebuggingAsync(DebuggerType debuggerType)
        {
            Assert.Equal(this.DebuggerType, debuggerType);
            return Task.FromResult(this.connection);
        }

        public bool Equals(IRemoteDebuggable other)
        {
            return ReferenceEquals(this, other);
        }

        public void Dispose()
        {
        }
    }
}
