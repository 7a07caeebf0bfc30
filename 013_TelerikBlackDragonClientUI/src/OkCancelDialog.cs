/*
 * A Dialog that closes with true for an accept button and false for a cancel button or Escape.
 * Clicks from any button inside it bubble to one handler. That handler asks RadWindow's
 * ResponseButton attached value what role a RadButton plays and calls OnOk or OnCancel. Both are
 * virtual, and each base version calls Close with its result. The command, parameter and footer
 * brush properties are only stored here; this class never executes or reads them.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
    public class OkCancelDialog : Dialog
    {
        public static readonly DependencyProperty OkCommandParameterProperty = DependencyProperty.Register("OkCommandParameter", typeof(object), typeof(OkCancelDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty OkCommandProperty = DependencyProperty.Register("OkCommand", typeof(ICommand), typeof(OkCancelDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(OkCancelDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty CancelCommandParameterProperty = DependencyProperty.Register("CancelCommandParameter", typeof(object), typeof(OkCancelDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty FooterBackgroundProperty = DependencyProperty.Register("FooterBackground", typeof(Brush), typeof(OkCancelDialog), new PropertyMetadata(null));

        public static readonly DependencyProperty FooterForegroundProperty = DependencyProperty.Register("FooterForeground", typeof(Brush), typeof(OkCancelDialog), new PropertyMetadata(null));

        static OkCancelDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OkCancelDialog), new FrameworkPropertyMetadata(typeof(OkCancelDialog)));
        }

        public OkCancelDialog()
        {
            // Registered on the bubbling Click event, so buttons anywhere in the dialog's content
            // or template reach OnButtonClicked without handlers of their own.
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.OnButtonClicked));
        }

        public object OkCommandParameter
        {
            get { return this.GetValue(OkCommandParameterProperty); }
            set { this.SetValue(OkCommandParameterProperty, value); }
        }

        public ICommand OkCommand
        {
            get { return (ICommand)this.GetValue(OkCommandProperty); }
            set { this.SetValue(OkCommandProperty, value); }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand)this.GetValue(CancelCommandProperty); }
            set { this.SetValue(CancelCommandProperty, value); }
        }

        public object CancelCommandParameter
        {
            get { return this.GetValue(CancelCommandParameterProperty); }
            set { this.SetValue(CancelCommandParameterProperty, value); }
        }

        public Brush FooterBackground
        {
            get { return (Brush)this.GetValue(FooterBackgroundProperty); }
            set { this.SetValue(FooterBackgroundProperty, value); }
        }

        public Brush FooterForeground
        {
            get { return (Brush)this.GetValue(FooterForegroundProperty); }
            set { this.SetValue(FooterForegroundProperty, value); }
        }

        protected void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            // Only RadButtons count. Other buttons, and RadButtons with no Accept or Cancel
            // response, fall through with no effect. The click is not marked handled, so outer
            // handlers still see it.
            var button = e.OriginalSource as RadButton;
            if (button != null)
            {
                switch (RadWindow.GetResponseButton(button))
                {
                    case ResponseButton.Accept:
                        this.OnOk();
                        break;
                    case ResponseButton.Cancel:
                        this.OnCancel();
                        break;
                }
            }
        }

        /// <summary>
        /// An override that does not call base keeps the dialog open, for example to refuse
        /// cancelling.
        /// </summary>
        protected virtual void OnCancel()
        {
            this.Close(false);
        }

        /// <summary>
        /// Same pattern as OnCancel: an override can check input first and call base only when the
        /// check passes.
        /// </summary>
        protected virtual void OnOk()
        {
            this.Close(true);
        }

        /// <summary>
        /// Replaces the base Escape handling, so Escape goes through OnCancel and Closed receives
        /// false instead of null.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;

                this.OnCancel();

                return;
            }

            base.OnKeyDown(e);
        }
    }
}
