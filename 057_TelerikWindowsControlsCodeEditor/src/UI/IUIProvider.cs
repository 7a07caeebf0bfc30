/*
 * Internal contract for objects that a UILayer owns and that refresh their visuals from a
 * UIUpdateContext.
 */
#region Using Directives

using System.Windows;
using Telerik.Windows.Controls.CodeEditor.UI.Layers;

#endregion

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    internal interface IUIProvider
    {
        void UpdateUI(UIUpdateContext updateContext);

        UILayer Owner { get; set; }
    }
}
