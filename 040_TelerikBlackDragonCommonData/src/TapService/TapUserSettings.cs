/*
 * Holds a string-to-string map of account environments, which is null until assigned.
 */
namespace Telerik.BlackDragon.Common.Data.TapService
{
    using System.Collections.Generic;

    public class TapUserSettings
    {
        public IDictionary<string, string> AccountEnvironments { get; set; }
    }
}
