/*
 * A Dialog subclass carrying a DataTemplate and a DataTemplateSelector as dependency properties,
 * with its default style looked up under its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
    public class TabDialog : Dialog
    {
        public static readonly DependencyProperty TabTemplateProperty;

        public DataTemplate TabTemplate
        {
            get { return (DataTemplate)GetValue(TabTemplateProperty); }
            set { SetValue(TabTemplateProperty, value); }
        }

        public static readonly DependencyProperty TabTemplateSelectorProperty;

        public DataTemplateSelector TabTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(TabTemplateSelectorProperty); }
            set { SetValue(TabTemplateSelectorProperty, value); }
        }

        static TabDialog()
        {
            // OkCancelTabDialog overrides this key again, so each type gets its own default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabDialog), new FrameworkPropertyMetadata(typeof(TabDialog)));

            // No metadata is given, so both properties default to null and have no change callback
            // or layout option.
            TabTemplateProperty = DependencyProperty.Register("TabTemplate", typeof(DataTemplate), typeof(TabDialog));
            TabTemplateSelectorProperty = DependencyProperty.Register("TabTemplateSelector", typeof(DataTemplateSelector), typeof(TabDialog));
        }
    }
}
