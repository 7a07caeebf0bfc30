/*
 * Custom editor whose template may hold a drop-down button. Each time the button opens, its
 * content gets a one-pixel margin and the drop-down is sized to the editor's current rendered
 * width.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class DropDownEditor : CustomEditorBase
    {
        static DropDownEditor()
        {
            // Gives this subclass its own implicit style key in place of CustomEditorBase's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DropDownEditor), new FrameworkPropertyMetadata(typeof(DropDownEditor)));
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // base.OnInitialized sets the CustomEditorBase key first. This call then overwrites
            // it, so DropDownEditor's key is the one kept.
            StyleManager.SetDefaultStyleKey(this, typeof(DropDownEditor));
        }

        public DropDownEditor()
        {
            TelerikLicense.Verify(this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The part is optional. If it is missing or not a RadDropDownButton, no handler is
            // attached and the drop-down keeps its own sizing.
            RadDropDownButton dropDownEditorButton = this.GetTemplateChild("PART_DropDownEditorButton") as RadDropDownButton;
            if (dropDownEditorButton != null)
            {
                dropDownEditorButton.DropDownOpened += OnDropDownOpened;
            }
        }

        private void OnDropDownOpened(object sender, RoutedEventArgs e)
        {
            RadDropDownButton dropDownEditorButton = sender as RadDropDownButton;
            if (dropDownEditorButton != null)
            {
                FrameworkElement dropDownEditor = dropDownEditorButton.DropDownContent as FrameworkElement;
                if (dropDownEditor != null)
                {
                    // Applied only when the content is a FrameworkElement. Thickness(1) adds one
                    // unit on all four sides.
                    dropDownEditor.Margin = new Thickness(1);
                }

                // Read at every opening, so resizing is tracked. For example, an editor 180 wide
                // opens a 180-wide drop-down.
                dropDownEditorButton.DropDownWidth = this.ActualWidth;
            }
        }
    }
}
