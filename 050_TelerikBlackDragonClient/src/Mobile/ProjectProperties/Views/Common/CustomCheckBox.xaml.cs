/*
 * A user control that exposes a tooltip, caption, checked state, path style, rotation, command and
 * command parameter as dependency properties, so its XAML and callers can bind to them. Each CLR
 * property only wraps GetValue and SetValue on its registered property, so bindings and styles
 * that set the dependency property directly skip these accessors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.Common
{
    public partial class CustomCheckBox : UserControl
    {
        /// <summary>
        /// The CLR wrapper hides the inherited FrameworkElement ToolTip on this type. No metadata
        /// is given, so the default is null.
        /// </summary>
        public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register("ToolTip", typeof(object), typeof(CustomCheckBox));

        public object ToolTip
        {
            get
            {
                return this.GetValue(ToolTipProperty);
            }

            set
            {
                this.SetValue(ToolTipProperty, value);
            }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CustomCheckBox));

        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }

            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// With no metadata, the bool defaults to false, so the control starts unchecked. Bindings
        /// to it are one-way unless a binding asks for two-way.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(CustomCheckBox));

        public bool IsChecked
        {
            get
            {
                return (bool)this.GetValue(IsCheckedProperty);
            }

            set
            {
                this.SetValue(IsCheckedProperty, value);
            }
        }

        public static readonly DependencyProperty PathStyleProperty = DependencyProperty.Register("PathStyle", typeof(Style), typeof(CustomCheckBox));

        public Style PathStyle
        {
            get
            {
                return (Style)this.GetValue(PathStyleProperty);
            }

            set
            {
                this.SetValue(PathStyleProperty, value);
            }
        }

        /// <summary>
        /// The RotateTransform in the metadata is created once and is the shared default for every
        /// instance that sets no value of its own. The wrapper hides the inherited RenderTransform
        /// of the base element.
        /// </summary>
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(RotateTransform), typeof(CustomCheckBox), new PropertyMetadata(new RotateTransform()));

        public RotateTransform RenderTransform
        {
            get
            {
                return (RotateTransform)this.GetValue(RenderTransformProperty);
            }

            set
            {
                this.SetValue(RenderTransformProperty, value);
            }
        }

        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomCheckBox));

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

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(CustomCheckBox));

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

        public CustomCheckBox()
        {
            this.InitializeComponent();
        }
    }
}
