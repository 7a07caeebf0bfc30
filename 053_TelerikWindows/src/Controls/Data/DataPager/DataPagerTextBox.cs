using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls.Data.DataPager
{
    /// <summary>
    /// This class represents a text box for the page index of the RadDataPager.
    /// </summary>
    public class DataPagerTextBox : System.Windows.Controls.TextBox, ICommandSource, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="PageIndex"/> property.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register("PageIndex", typeof(int),
                                                                            typeof(DataPagerTextBox), new PropertyMetadata(-1, PageIndexChanged));

        /// <summary>
        /// Identifies the <see cref="CommandParameter"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(DataPagerTextBox), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Command"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(DataPagerTextBox), new PropertyMetadata(OnCommandChanged));

        /// <summary>
        /// Identifies the <see cref="CommandTarget"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register(
            "CommandTarget", typeof(UIElement), typeof(DataPagerTextBox), null);

        private EventHandler guardCanExecuteChangedHandler;

        #region Properties

        /// <summary>
        /// Gets or sets the zero-based index of the currently displayed page.
        /// </summary>
        public int PageIndex
        {
            get
            {
                return (int)this.GetValue(PageIndexProperty);
            }
            set
            {
                this.SetValue(PageIndexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the command to invoke when Enter is pressed or the text box loses focus.
        /// </summary>
        /// <returns>
        /// The command to invoke when Enter is pressed or the text box loses focus. The default is null.
        /// </returns>
        [System.ComponentModel.TypeConverter(typeof(CommandConverter))]
        public ICommand Command
        {
            get
            {
                return (ICommand)this.GetValue(CommandProperty);
            }
            set
            {
                this.SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter to pass to the <see cref="Command"/> property.
        /// </summary>
        /// <returns>
        /// The parameter to pass to the <see cref="Command"/> property. The default is null. 
        /// </returns>
        public object CommandParameter
        {
            get
            {
                return this.GetValue(CommandParameterProperty);
            }
            set
            {
                this.SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the element that the command is being invoked on.
        /// </summary>
        /// <returns>The element that the command is being invoked on. The default is null.</returns>
        public UIElement CommandTarget
        {
            get
            {
                return (UIElement)this.GetValue(CommandTargetProperty);
            }
            set
            {
                this.SetValue(CommandTargetProperty, value);
            }
        }

        #endregion

        IInputElement ICommandSource.CommandTarget
        {
            get
            {
                return null;
            }
        }

        #region Implementation

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(System.Windows.Controls.TextBox));
        }

        /// <summary>
        /// Called when the <see cref="PageIndexProperty"/> dependency property changes and updates the TextBox accordingly.
        /// </summary>
        private static void PageIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // The box shows a one-based page number, so index 0 appears as "1" and the default
            // index of -1 appears as "0".
            DataPagerTextBox textbox = (DataPagerTextBox)sender;
            textbox.Text = ((int)args.NewValue + 1).ToString();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Only Return triggers the command; other keys just edit the text.
            if (e.Key == Key.Return)
            {
                this.RaiseCommand();
            }
        }

        /// <summary>
        /// The text is always reset to the current page afterwards, so an invalid or rejected entry
        /// snaps back to the page actually shown.
        /// </summary>
        private void RaiseCommand()
        {
            // The result is boxed into an object, so it is never null here and the null check
            // below always passes.
            this.CommandParameter = this.ConvertTextToParameter();
            if (this.CommandParameter != null)
            {
                this.ExecuteCommand();
            }

            this.Text = (this.PageIndex + 1).ToString();
        }

        /// <summary>
        /// Turns the typed one-based number into a zero-based index, so "5" becomes 4; unparsable
        /// text falls back to the current PageIndex.
        /// </summary>
        internal int ConvertTextToParameter()
        {
            int result;
            // Invariant culture keeps parsing the same on every locale; leading signs are
            // accepted, so "-3" yields -4 and is passed on unchanged.
            if (int.TryParse(this.Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result - 1;

            return this.PageIndex;
        }

        /// <summary>
        /// Losing focus commits the entry the same way Enter does, so tabbing away also navigates.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            this.RaiseCommand();
        }

        #region ICommandSource implementation

        /// <summary>
        /// A RoutedCommand needs a target to route from; without CommandTarget this box is the
        /// target.
        /// </summary>
        private void ExecuteCommand()
        {
            if (this.Command != null)
            {
                RoutedCommand command = this.Command as RoutedCommand;

                if (command == null)
                {
                    this.Command.Execute(this.CommandParameter);
                }
                else
                {
                    command.Execute(this.CommandParameter, this.CommandTarget ?? this);
                }
            }
        }

        /// <summary>
        /// Called when the <see cref="Command"/> property is changed.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as DataPagerTextBox;
            if (control != null)
            {
                control.ChangeCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
            }
        }

        /// <summary>
        /// The removal builds a new delegate for the same method and instance, which unsubscribes
        /// the handler added earlier by delegate equality.
        /// </summary>
        private void ChangeCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= new EventHandler(this.CanExecuteChanged);
            }

            if (newCommand != null)
            {
                // The delegate is kept in a field so a command that holds its handlers weakly does
                // not let it be collected.
                this.guardCanExecuteChangedHandler = new EventHandler(this.CanExecuteChanged);
                newCommand.CanExecuteChanged += this.guardCanExecuteChangedHandler;
            }

            // The enabled state is refreshed at once so a new command that cannot execute disables
            // the box right away.
            this.CanExecuteApply();
        }

        private void CanExecuteApply()
        {
            if (this.Command != null)
            {
                RoutedCommand command = this.Command as RoutedCommand;
                // CanExecute receives the parameter as it stands, which may be an earlier entry
                // rather than the current text.
                this.IsEnabled = command == null ? this.Command.CanExecute(this.CommandParameter) : command.CanExecute(this.CommandParameter, this.CommandTarget ?? this);
            }
        }

        private void CanExecuteChanged(object sender, System.EventArgs e)
        {
            this.CanExecuteApply();
        }

        #endregion

        #endregion

        public void ResetTheme()
        {
            StyleManager.SetDefaultStyleKey(this, typeof(DataPagerTextBox));
        }
    }
}
