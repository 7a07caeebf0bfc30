using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// This behavior sets the keyboard focus to a control when the control initially loads and then selects all text in the control.
    /// </summary>
    public class SelectAllOnLoadBehavior : FocusOnLoadBehavior
    {
        /// <summary>
        /// Selection is posted at Input priority so it happens after the focus handling that would
        /// otherwise reset it.
        /// </summary>
        protected override void OnElementFocused()
        {
            var textBox = this.AssociatedObject as System.Windows.Controls.TextBox;
            if (textBox != null)
            {
                textBox.Dispatcher.BeginInvoke(new Action(() => textBox.SelectAll()), DispatcherPriority.Input);
            }
        }
    }
}
