/*
 * Gives a user control a header slot: HeaderContent holds any object and HeaderContentTemplate
 * holds the DataTemplate that renders it. Both are dependency properties, so they can be bound or
 * styled.
 */
using System.Windows;
using System.Windows.Controls;


namespace Telerik.BlackDragon.Client.UI
{
    public class PaneTabView : UserControl
    {
        #region  Properties

        /// <summary>
        /// Registered without metadata, so the default is null and a change triggers no callback.
        /// </summary>
        public static readonly DependencyProperty HeaderContentProperty =
            DependencyProperty.Register("HeaderContent", typeof(object), typeof(PaneTabView));

        public static readonly DependencyProperty HeaderContentTemplateProperty =
            DependencyProperty.Register("HeaderContentTemplate", typeof(DataTemplate), typeof(PaneTabView));

        public object HeaderContent
        {
            get
            {
                return this.GetValue(PaneTabView.HeaderContentProperty);
            }

            set
            {
                this.SetValue(PaneTabView.HeaderContentProperty, value);
            }
        }

        /// <summary>
        /// The getter's cast is safe because the property type makes SetValue reject anything but a
        /// DataTemplate or null.
        /// </summary>
        public DataTemplate HeaderContentTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(PaneTabView.HeaderContentTemplateProperty);
            }

            set
            {
                this.SetValue(PaneTabView.HeaderContentTemplateProperty, value);
            }
        }

        #endregion
    }
}
