namespace Telerik.BlackDragon.Client
{
    using System;
    using System.ComponentModel.Composition;
    using Microsoft.Win32;
    using Telerik.BlackDragon.Client.Logging;

    /// <summary>
    /// The service providing information about the system environment.
    /// </summary>
    [Export(typeof(ISystemEnvironmentService))]
    public class SystemEnvironmentService : ISystemEnvironmentService
    {
        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Determines whether .Net framework 4.5 or later is installed.
        /// </summary>
        /// <returns>
        /// <c>true</c> if .NET framework 4.5 or later is installed; otherwise, <c>false</c>.
        /// </returns>
        public bool IsNet45Installed()
        {
            try
            {
                // Only the presence of the Release value is checked, not its number; a readable
                // key without it reports false.
                using (var frameworkKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                {
                    return frameworkKey != null && frameworkKey.GetValue("Release") != null;
                }
            }
            catch (Exception exception)
            {
                // Any registry failure, such as denied access, is logged and falls back to a
                // reflection probe instead of failing.
                this.Logger.LogException(exception);

                // If the registry cannot be read, look for a type that was introduced in .NET 4.5.
                var type = typeof(string).Assembly.GetType("System.Reflection.ReflectionContext", false);
                // The type is looked up in the core library that defines string, so it reflects
                // the runtime actually loaded.
                return type != null;
            }
        }
    }
}
