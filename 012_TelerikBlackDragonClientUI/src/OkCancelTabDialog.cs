/*
 * A TabDialog that closes when a button marked as accept or cancel is clicked, or when Escape is
 * pressed. It catches RadButton clicks bubbling up from anywhere inside it and reads each button's
 * RadWindow response-button value. That value decides between OnOk and OnCancel. Both are virtual,
 * so subclasses can change what happens before or instead of closing. Commands and their
 * parameters for both actions are exposed as dependency properties.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
    public class OkCancelTabDialog : TabDialog
    {
        public static readonly DependencyProperty OkCommandProperty;

        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }

        public static readonly DependencyProperty OkCommandParameterProperty;

        public object OkCommandParameter
        {
            get { return GetValue(OkCommandParameterProperty); }
            set { SetValue(OkCommandParameterProperty, value); }
        }

        public static readonly DependencyProperty CancelCommandProperty;

        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        public static readonly DependencyProperty CancelCommandParameterProperty;

        public object CancelCommandParameter
        {
            get { return GetValue(CancelCommandParameterProperty); }
            set { SetValue(CancelCommandParameterProperty, value); }
        }

        static OkCancelTabDialog()
        {
            OkCommandProperty = DependencyProperty.Register("OkCommand", typeof(ICommand), typeof(OkCancelTabDialog), new PropertyMetadata(null));
            OkCommandParameterProperty = DependencyProperty.Register("OkCommandParameter", typeof(object), typeof(OkCancelTabDialog), new PropertyMetadata(null));
            CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(OkCancelTabDialog), new PropertyMetadata(null));
            CancelCommandParameterProperty = DependencyProperty.Register("CancelCommandParameter", typeof(object), typeof(OkCancelTabDialog), new PropertyMetadata(null));

            // Overriding the default style key makes WPF look up a style keyed by this type
            // instead of reusing TabDialog's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OkCancelTabDialog), new FrameworkPropertyMetadata(typeof(OkCancelTabDialog)));
        }

        public OkCancelTabDialog()
        {
            // One handler on the dialog receives ClickEvent bubbling from any RadButton inside it,
            // so buttons need no handlers of their own.
            this.AddHandler(RadButton.ClickEvent, new RoutedEventHandler(this.OnButtonClicked));
        }

        private void OnButtonClicked(object sender, RoutedEventArgs eventArgs)
        {
            // OriginalSource is used because Source can be changed as the event crosses template
            // boundaries; sources that are not RadButtons are ignored.
            RadButton button = eventArgs.OriginalSource as RadButton;
            if (button != null)
            {
                ResponseButton responseButton = RadWindow.GetResponseButton(button);

                switch (responseButton)
                {
                    case ResponseButton.Accept:
                        this.OnOk();
                        break;

                    case ResponseButton.Cancel:
                        this.OnCancel();
                        break;

                    // Buttons with any other response value leave the dialog open.
                    default:
                        break;
                }
            }
        }

        protected virtual void OnOk()
        {
            // OK closes with true and Cancel with null, so the result tells acceptance apart from
            // cancellation.
            this.Close(true);
        }

        protected virtual void OnCancel()
        {
            this.Close(null);
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Escape is marked handled and routed through OnCancel, including any override; all
            // other keys go to the base handling.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                e.Handled = true;
                this.OnCancel();
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
    }
}
