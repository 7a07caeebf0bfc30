// Stand-in for MadBee's PackageManager: the packages installed on the device, from "pm list packages -f".
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    public class PackageManager
    {
        private readonly Device device;

        public PackageManager(Device device)
        {
            this.device = device;
            this.Packages = new Dictionary<string, string>();
        }

        /// <summary>
        /// Package name to the path of its package file.
        /// </summary>
        public Dictionary<string, string> Packages { get; private set; }

        /// <summary>
        /// Each line reads "package:/data/app/x.apk=com.example.x"; the name follows the last '='.
        /// </summary>
        public void RefreshPackages()
        {
            var packages = new Dictionary<string, string>();
            foreach (var line in this.device.ShellLines("pm list packages -f"))
            {
                var text = line.Trim();
                int separator = text.LastIndexOf('=');
                if (text.StartsWith("package:") && separator > 0)
                {
                    packages[text.Substring(separator + 1)] = text.Substring("package:".Length, separator - "package:".Length);
                }
            }

            this.Packages = packages;
        }
    }
}
