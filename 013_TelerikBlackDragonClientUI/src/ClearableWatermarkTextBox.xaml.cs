/*
 * A watermark text box that adds a styleable corner radius and header template, and a delete
 * command that clears its text. The can-execute handler enables the command only while the text is
 * non-empty. The executed handler sets Text to null, which clears the box and makes the command
 * unavailable again.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Interaction logic for ClearableWatermarkTextBox.xaml
    /// </summary>
    public partial class ClearableWatermarkTextBox : RadWatermarkTextBox
    {
        /// <summary>
        /// Both properties are registered without metadata, so they default to a zero CornerRadius
        /// and a null template until a style or caller sets them.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ClearableWatermarkTextBox));
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(ClearableWatermarkTextBox));

        static ClearableWatermarkTextBox()
        {
            // Makes WPF look up the default style keyed by this type instead of the base text
            // box's style, so a template using CornerRadius and HeaderTemplate can be applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ClearableWatermarkTextBox), new FrameworkPropertyMetadata(typeof(ClearableWatermarkTextBox)));
        }

        public ClearableWatermarkTextBox()
        {
            this.InitializeComponent();
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)this.GetValue(CornerRadiusProperty); }
            set { this.SetValue(CornerRadiusProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)this.GetValue(HeaderTemplateProperty); }
            set { this.SetValue(HeaderTemplateProperty, value); }
        }

        private void OnWatermarkTextBoxDeleteCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadWatermarkTextBox textBox = sender as RadWatermarkTextBox;
            e.CanExecute = string.IsNullOrEmpty(textBox.Text) ? false : true;
        }

        private void OnWatermarkTextBoxDeleteCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var textBox = sender as RadWatermarkTextBox;
            textBox.Text = null;
        }
    }
}
