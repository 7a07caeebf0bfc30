using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// An action which allows to copy a specified value to the clipboard. Value to copy is passed as a dependency property.
    /// </summary>
    public class CopyToClipboardAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(object), typeof(CopyToClipboardAction), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the value which should be copied to the clipboard.
        /// </summary>
        public object Value
        {
            get { return this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Null values copy nothing; other values are copied as their ToString text.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (this.Value != null)
            {
                try
                {
                    // See bugs #1028, #908
                    Clipboard.SetText(this.Value.ToString());
                }
                catch (COMException)
                {
                    // Ignore when this cannot be done, e.g. it's used over Remote Desktop, or the
                    // Windows Clipboard Viewer was running at the same time
                }
            }
        }
    }
}
