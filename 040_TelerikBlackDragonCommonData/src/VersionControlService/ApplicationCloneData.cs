/*
 * Application info plus an AppData dictionary. The dictionary is created empty so entries can be
 * added at once, and its log format reads the Framework entry.
 */
namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    using System.Collections.Generic;
    using Telerik.BlackDragon.Common.Data.Tracing;

    public class ApplicationCloneData : ApplicationInfo
    {
        public ApplicationCloneData() : base()
        {
            this.AppData = new Dictionary<string, object>();
        }

        [LogFormat("Framework")]
        public IDictionary<string, object> AppData { get; set; }
    }
}
