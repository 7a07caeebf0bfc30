/*
 * A folding toggle button that takes the style defined for its own type and never takes keyboard
 * focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public class FoldingToggleButton : ToggleButton
    {
        static FoldingToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FoldingToggleButton), new FrameworkPropertyMetadata(typeof(FoldingToggleButton)));
        }

        public FoldingToggleButton()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // These are set on each template application, so the button stays out of tab order and
            // focus even after its template is replaced.
            this.IsTabStop = false;
            this.Focusable = false;
            this.SnapsToDevicePixels = true;
            this.UseLayoutRounding = true;
        }
    }
}
