using System.Windows;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// This class is responsible for showing the drop marker when dragging over the top 
    /// level element.
    /// </summary>
    public class DropPositionMarker : ControlBase
    {
        /// <summary>
        /// Name of the required template part whose visibility reflects IsDropAllowed.
        /// </summary>
        private static readonly string DropAllowedUIName;
        private UIElement dropAllowedUI;

        /// <summary>
        /// Sets whether drop is allowed.
        /// </summary>
        /// <value><c>true</c> if drop is allowed; otherwise, <c>false</c>.</value>
        public bool IsDropAllowed
        {
            // Valid only after OnApplyTemplate has found the template part; before that
            // dropAllowedUI is null.
            set
            {
                if (value)
                {
                    dropAllowedUI.Visibility = Visibility.Visible;
                }
                else
                {
                    dropAllowedUI.Visibility = Visibility.Collapsed;
                }
            }
        }

        static DropPositionMarker()
        {
            DropAllowedUIName = "DropAllowedUI";
            // Makes the control look up its default style keyed on this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DropPositionMarker),
                new FrameworkPropertyMetadata(typeof(DropPositionMarker)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DropPositionMarker"/> class.
        /// </summary>
        public DropPositionMarker()
        {
            this.IsTabStop = false;
        }

        /// <summary>
        /// Called when the control template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The part is required. The marker starts hidden every time a template is applied.
            this.dropAllowedUI = this.GetRequiredTemplateChild<UIElement>(DropAllowedUIName, true);
            this.IsDropAllowed = false;
        }
    }
}
