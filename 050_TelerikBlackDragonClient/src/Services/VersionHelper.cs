/*
 * Exposes the version of the assembly holding this class, read once when the class is first used.
 */
using System;
using System.Reflection;

namespace Telerik.BlackDragon.Client.Services
{
    public static class VersionHelper
    {
        private static readonly Version extensionVersion = Assembly.GetExecutingAssembly().GetName().Version;

        public static Version ExtensionVersion
        {
            get { return VersionHelper.extensionVersion; }
        }
    }
}
