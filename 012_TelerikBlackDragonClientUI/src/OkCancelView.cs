/*
 * A WPF content control that holds OK and Cancel commands with their parameters, along with
 * header, footer, description, separator and busy-state values. All of these are dependency
 * properties, so a style can bind to them. The class only stores the values. Its look, and any use
 * of the values, come from the default style keyed to its own type, which the static constructor
 * selects. Footer and Description each have a matching DataTemplate property for showing
 * non-visual content.
 */
using System.Windows;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    public class OkCancelView : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// None of these registrations has a change callback, so setting a property only stores its
        /// value; reference-typed properties read null until they are set or bound.
        /// </summary>
        public static readonly DependencyProperty OkCommandParameterProperty = DependencyProperty.Register("OkCommandParameter", typeof(object), typeof(OkCancelView));
        public static readonly DependencyProperty CancelCommandParameterProperty = DependencyProperty.Register("CancelCommandParameter", typeof(object), typeof(OkCancelView));
        public static readonly DependencyProperty OkCommandProperty = DependencyProperty.Register("OkCommand", typeof(ICommand), typeof(OkCancelView));
        public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(OkCancelView));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(OkCancelView));
        /// <summary>
        /// This is the only registration with explicit metadata, so the separator starts Collapsed
        /// unless a caller sets it to Visible.
        /// </summary>
        public static readonly DependencyProperty SeparatorVisibilityProperty = DependencyProperty.Register("SeparatorVisibility", typeof(Visibility), typeof(OkCancelView), new PropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer", typeof(object), typeof(OkCancelView));
        public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.Register("FooterTemplate", typeof(DataTemplate), typeof(OkCancelView));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(object), typeof(OkCancelView));
        public static readonly DependencyProperty DescriptionTemplateProperty = DependencyProperty.Register("DescriptionTemplate", typeof(DataTemplate), typeof(OkCancelView));
        /// <summary>
        /// With no metadata, IsBusy defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(OkCancelView));
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(object), typeof(OkCancelView));

        static OkCancelView()
        {
            // Points the default style lookup at OkCancelView itself; without this the control
            // falls back to the base ContentControl style, whose template presents only Content.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OkCancelView), new FrameworkPropertyMetadata(typeof(OkCancelView)));
        }

        public object OkCommandParameter
        {
            get { return GetValue(OkCommandParameterProperty); }
            set { SetValue(OkCommandParameterProperty, value); }
        }

        /// <summary>
        /// The getter casts the stored object, so an unset command comes back as null and callers
        /// have to check it before executing.
        /// </summary>
        public ICommand OkCommand
        {
            get { return (ICommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        public object CancelCommandParameter
        {
            get { return GetValue(CancelCommandParameterProperty); }
            set { SetValue(CancelCommandParameterProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public object Footer
        {
            get { return GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        public DataTemplate FooterTemplate
        {
            get { return (DataTemplate)GetValue(FooterTemplateProperty); }
            set { SetValue(FooterTemplateProperty, value); }
        }

        public object Description
        {
            get { return GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public DataTemplate DescriptionTemplate
        {
            get { return (DataTemplate)GetValue(DescriptionTemplateProperty); }
            set { SetValue(DescriptionTemplateProperty, value); }
        }

        public Visibility SeparatorVisibility
        {
            get { return (Visibility)GetValue(SeparatorVisibilityProperty); }
            set { SetValue(SeparatorVisibilityProperty, value); }
        }

        /// <summary>
        /// The unboxing cast cannot fail because the property is registered as bool, with a bool
        /// default.
        /// </summary>
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }
    }
}
