// Stand-in for the control core's designer check (Telerik.Windows.Controls.Design).
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.Design
{
    /// <summary>Whether the code runs inside a visual designer.</summary>
    public static class Designer
    {
        public static bool IsInDesignMode
        {
            get { return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue; }
        }
    }
}
