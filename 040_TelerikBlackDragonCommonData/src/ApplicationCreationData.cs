/*
 * Carries the data for creating an application: the inherited project template expansion fields,
 * the owning account and free-form app data.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;

    public class ApplicationCreationData : ProjectTemplateExpansionData
    {
        public string AccountId { get; set; }
        public IDictionary<string, object> AppData { get; set; }

        public ApplicationCreationData()
        {
            // Starts empty so callers can add entries without a null check.
            this.AppData = new Dictionary<string, object>();
        }
    }
}
