/*
 * On composition, registers the running executable under the current user's
 * FEATURE_BROWSER_EMULATION key with the IE9Force value, after checking the IE version read from
 * the machine registry. A version below 9 stops the registration. That error and any other failure
 * is logged silently instead of thrown, so startup continues.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Diagnostics;

    using Telerik.BlackDragon.Client.Controllers;
    using Telerik.BlackDragon.Client.Logging;

    using Microsoft.Win32;

    public abstract class BrowserEmulationControllerBase : IController, IPartImportsSatisfiedNotification
    {
        private const int IE9Force = 9999;
        private const string IERootKey = @"Software\Microsoft\Internet Explorer";
        private const string BrowserEmulationKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        [Import]
        public ILogger Logger { get; set; }

        public void OnImportsSatisfied()
        {
            ConfigureBrowserVersion();
        }

        protected void ConfigureBrowserVersion()
        {
            try
            {
                int ieVersion;
                // If the version can't be read, the check is skipped and the key is still written.
                if (TryGetIEVersion(out ieVersion) && ieVersion < 9)
                {
                    throw new NotSupportedException(string.Format("The installed IE version: {0} is lower than 9", ieVersion));
                }

                // CreateSubKey opens the key, or creates it when it is missing.
                var browserEmulationSubkey = Registry.CurrentUser.CreateSubKey(BrowserEmulationKey);

                if (browserEmulationSubkey != null)
                {
                    // The value name is the process name plus .exe; a process named App gives
                    // App.exe.
                    var appName = string.Format("{0}.exe", Process.GetCurrentProcess().ProcessName);
                    browserEmulationSubkey.SetValue(appName, IE9Force, RegistryValueKind.DWord);
                }
            }
            catch (Exception e)
            {
                this.Logger.LogSilently(e);
            }
        }

        private static bool TryGetIEVersion(out int ieVersion)
        {
            ieVersion = 0;

            try
            {
                var key = Registry.LocalMachine.OpenSubKey(IERootKey);

                if (key != null)
                {
                    // svcversion is read first, with a fallback to Version when it is absent.
                    var value = key.GetValue("svcversion") ?? key.GetValue("Version");
                    if (value != null)
                    {
                        string version = value.ToString();
                        // Takes the digits before the first dot, so "12.3" gives 12. A value
                        // without a dot makes Substring throw, and the empty catch turns that into
                        // false.
                        ieVersion = int.Parse(version.Substring(0, version.IndexOf('.')));
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
