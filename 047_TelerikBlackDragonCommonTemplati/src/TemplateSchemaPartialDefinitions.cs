/*
 * Declares the item contracts: a general item exposing a type and a value, and a project item that
 * adds flags and a target file name.
 */
namespace Telerik.BlackDragon.Common.Templating
{
    public interface ITemplateItem
    {
        string ItemType { get; }
        string Value { get; }
    }
}

namespace Telerik.BlackDragon.Common.Templating.VisualStudio
{
    public interface ITemplateProjectItem : ITemplateItem
    {
        bool ReplaceParameters { get; }
        bool OpenInEditor { get; }
        string TargetFileName { get; }
    }
}
