/*
 * Represents a NativeScript application found through its debug socket name. It derives the
 * application id from that name, labels the id as NativeScript, and starts with exactly one view
 * under a fixed page identifier.
 */
using System;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    internal class NativeScriptApplication : ApplicationBase
    {
        internal const string DebugSocketSuffix = "-debug";

        private const string DisplayNameFormat = "{0} (NativeScript)";
        private const string DefaultPageIdentifier = "NativeScript Application";

        private readonly string applicationIdentifier;

        public override string ApplicationIdentifier
        {
            get
            {
                return this.applicationIdentifier;
            }
        }

        internal NativeScriptApplication(string identifier, AndroidDevice device)
            : base(identifier, device)
        {
            // Example: identifier "com.sample.app-debug" gives the id "com.sample.app" and the
            // display name "com.sample.app (NativeScript)".
            this.applicationIdentifier = identifier.TrimEnd(DebugSocketSuffix, StringComparison.Ordinal);
            this.DisplayName = string.Format(DisplayNameFormat, this.applicationIdentifier);
            this.AddDefaultView();
        }

        /// <summary>
        /// If creating the default view throws, views are cleared and the exception is swallowed.
        /// The application is then still constructed, just with no views.
        /// </summary>
        private void AddDefaultView()
        {
            try
            {
                var defaultView = new NativeScriptWebView(DefaultPageIdentifier, this);
                this.AddView(defaultView);
            }
            catch
            {
                // NOTE: catch all here so a device is at
                //       least partially visible
                this.ClearAllViews();
            }
        }
    }
}
