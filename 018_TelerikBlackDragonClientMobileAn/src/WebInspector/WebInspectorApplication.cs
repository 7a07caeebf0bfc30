/*
 * Represents an Android application that exposes a devtools remote socket, kept in step with the
 * debugging targets and version JSON reported for it. UpdateInfo first reconciles the views
 * against the current targets: it drops views whose target is gone, then creates or refreshes one
 * view per target id. It then derives the package and browser names used in the display name. When
 * the version data names no package, ApplicationIdentifier falls back to a name computed once from
 * the socket name and the device process list.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Mobile.MadBee;

#endregion

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    internal class WebInspectorApplication : ApplicationBase
    {
        internal const string DevtoolsSocketPattern = "_devtools_remote";

        /// <summary>
        /// Computed at most once, on the first read of ApplicationIdentifier while packageName is
        /// still null.
        /// </summary>
        private readonly Lazy<string> legacyFallbackPackageName;
        private string packageName;

        public override string ApplicationIdentifier
        {
            get
            {
                return this.packageName ?? this.legacyFallbackPackageName.Value;
            }
        }

        internal WebInspectorApplication(string identifier, AndroidDevice device)
            : base(identifier, device)
        {
            this.legacyFallbackPackageName = new Lazy<string>(() => this.GetPackageNameFromPid());
        }

        public void UpdateInfo(IEnumerable<RemoteDebuggingTarget> validTargets, string versionsJson)
        {
            this.UpdateViews(validTargets);
            this.UpdateDisplayName(versionsJson);
        }

        public void UpdateViews(IEnumerable<RemoteDebuggingTarget> targets)
        {
            try
            {
                // Views with stale ids are removed before the loop, so afterwards the views match
                // exactly the target ids passed in, unless the catch clears them all.
                this.RemoveClosedViews(targets);
                foreach (var target in targets)
                {
                    var view = this.GetOrAddView(target);
                    view.UpdateInfo(target);
                }
            }
            catch
            {
                // NOTE: catch all here as targets contain variety of fields
                this.ClearAllViews();
            }
        }

        public void UpdateDisplayName(string versionsJson)
        {
            var browserName = "Unknown Browser";

            try
            {
                // Malformed JSON throws here. The finally block still sets a display name, but the
                // exception reaches the caller.
                var application = JsonConvert.DeserializeObject<DebuggingInformation>(versionsJson);
                if (application != null)
                {
                    // Without AndroidPackage, packageName becomes ApplicationIdentifier; while
                    // packageName is null, that triggers the lazy process-list lookup.
                    this.packageName = application.AndroidPackage ?? this.ApplicationIdentifier;
                    browserName = application.Browser ?? browserName;
                }
            }
            finally
            {
                // If packageName was never set, string.Format renders the null as empty, giving "
                // (Unknown Browser)" when the browser is also unknown.
                this.DisplayName = string.Format("{0} ({1})", this.packageName, browserName);
            }
        }

        private WebInspectorWebView GetOrAddView(RemoteDebuggingTarget target)
        {
            var view = (WebInspectorWebView)this.GetOrAddView(x => x.PageIdentifier == target.Id, () => new WebInspectorWebView(target.Id, this));
            return view;
        }

        private void RemoveClosedViews(IEnumerable<RemoteDebuggingTarget> validTargets)
        {
            var validTargetIds = new HashSet<string>(validTargets.Select(x => x.Id));
            this.RemoveMatchingViews(x => !validTargetIds.Contains(x.PageIdentifier));
        }

        // NOTE: Required for Android 4.x and below - devices remain untouched on these platforms so they do not display package names
        private string GetPackageNameFromPid()
        {
            // "chrome_devtools_remote" is labelled "Chrome for Android" unless the PID lookup
            // below finds a process name.
            var result = "Unknown application";

            if (this.Identifier == "chrome_devtools_remote")
            {
                result = "Chrome for Android";
            }

            var indexOfDevToolsPattern = this.Identifier.IndexOf(DevtoolsSocketPattern);
            // Example: "webview_devtools_remote_1234" has the pattern at index 7, so the start is
            // 7 + 16 + 1 = 24 and the text "1234" parses as the PID. With no pattern, IndexOf
            // gives -1 and the start is 16.
            var packagePidStartIndex = indexOfDevToolsPattern + DevtoolsSocketPattern.Length + 1;

            int pid;
            if (packagePidStartIndex < this.Identifier.Length && int.TryParse(this.Identifier.Substring(packagePidStartIndex), out pid))
            {
                var receiver = new CommandOutputReceiver();
                try
                {
                    // A failed command is only logged; the loop below then scans whatever lines
                    // the receiver collected.
                    AdbHelper.Instance.ExecuteRemoteCommand(
                                                            AndroidDebugBridge.SocketAddress,
                                                            "ps",
                                                            this.Device.Device,
                                                            receiver,
                                                            () => false);
                }
                catch (Exception ex)
                {
                    Log.w("AndroidWebInspector", ex);
                }

                foreach (var line in receiver.Lines)
                {
                    var data = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    int processIdNumber;
                    // Expects the nine-column ps layout (USER PID PPID VSIZE RSS WCHAN PC S NAME):
                    // column 1 is the PID and column 8 the process name. The header row fails the
                    // integer parse and is skipped.
                    if (data.Length >= 9 && int.TryParse(data[1], out processIdNumber) && processIdNumber == pid)
                    {
                        return data[8];
                    }
                }
            }

            return result;
        }
    }
}
