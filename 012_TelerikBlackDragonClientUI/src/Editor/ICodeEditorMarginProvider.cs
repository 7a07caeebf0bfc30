/*
 * InheritedExport lets MEF export every implementer; each provider builds a margin for a given
 * editor.
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.UI.Editor
{
    [InheritedExport]
    public interface ICodeEditorMarginProvider
    {
        ICodeEditorMargin CreateMargin(ICodeEditor editor);
    }
}
