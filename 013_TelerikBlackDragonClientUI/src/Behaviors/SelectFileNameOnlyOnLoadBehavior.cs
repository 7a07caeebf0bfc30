using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// This behavior sets the keyboard focus to a control when the control initially loads and then selects the filename of the current text.
    /// </summary>
    public class SelectFileNameOnlyOnLoadBehavior : FocusOnLoadBehavior
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.GotFocus += OnAssociatedObjectGotFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.GotFocus -= OnAssociatedObjectGotFocus;
        }

        private void OnAssociatedObjectGotFocus(object sender, RoutedEventArgs e)
        {
            this.OnElementFocused();
        }

        /// <summary>
        /// Also called on each GotFocus, so the name part is reselected every time the box gains
        /// focus.
        /// </summary>
        private void OnElementFocused()
        {
            var textBox = this.AssociatedObject as System.Windows.Controls.TextBox;
            if (textBox != null)
            {
                textBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Example: "report.final.txt" gives "report.final", length 12, so the
                    // extension stays unselected.
                    var fileNameLenght = Path.GetFileNameWithoutExtension(textBox.Text).Length;
                    textBox.Select(0, fileNameLenght);
                }), DispatcherPriority.Input);
            }
        }
    }
}
