/*
 * Serves as a package whose services are dictionary entries keyed by type: a test adds instances,
 * GetService finds them, and Initialize and Dispose just raise Initialized and Disposing for
 * whatever subscribed.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using Telerik.BlackDragon.Client;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// The package as its parts see it (ISelnoRex), with the IDE services it offers.
    /// </summary>
    internal class TestPackage : Dictionary<Type, object>, ISelnoRex
    {
        public event EventHandler Initialized;
        public event EventHandler VsInitialized;
        public event EventHandler Disposing;

        public DTE DTE => null;
        public string ExtensionRootFolder { get; set; }
        public bool IsVsInitialized => false;

        /// <summary>
        /// Matches the exact key type; an unregistered type gives null.
        /// </summary>
        public object GetService(Type serviceType) => this.TryGetValue(serviceType, out var service) ? service : null;

        public void Initialize() => this.Initialized?.Invoke(this, EventArgs.Empty);

        public void Dispose() => this.Disposing?.Invoke(this, EventArgs.Empty);
    }
}
