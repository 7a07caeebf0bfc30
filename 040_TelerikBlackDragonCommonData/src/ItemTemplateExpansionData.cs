/*
 * Item template form of the template expansion data. It adds no members and only forwards the
 * identifier and arguments to the base constructor.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;

    public class ItemTemplateExpansionData : TemplateExpansionDataBase
    {
        public ItemTemplateExpansionData()
        {
        }

        public ItemTemplateExpansionData(string templateIdentifier, IDictionary<string, string> arguments)
            : base(templateIdentifier, arguments)
        {
        }
    }
}
