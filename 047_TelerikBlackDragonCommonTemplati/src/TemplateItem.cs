/*
 * Mutable ItemType and Value pair returned by TemplateBase.Items.
 */
namespace Telerik.BlackDragon.Common.Templating
{
    public class TemplateItem : ITemplateItem
    {
        public string ItemType { get; set; }

        public string Value { get; set; }
    }
}
