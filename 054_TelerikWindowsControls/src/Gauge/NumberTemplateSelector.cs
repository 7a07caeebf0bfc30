namespace Telerik.Windows.Controls.Gauge
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Provides a mechanism for choosing a <see cref="DataTemplate"/> of number position depending on a value.
    /// </summary>
    public class NumberTemplateSelector : DataTemplateSelector
    {
        private NumberPosition position;
        private string templatePrefix;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberTemplateSelector"/> class.
        /// </summary>
        /// <param name="position">The number position for this selector.</param>
        /// <param name="templatePrefix">The template prefix.</param>
        public NumberTemplateSelector(NumberPosition position, string templatePrefix)
        {
            this.position = position;
            this.templatePrefix = templatePrefix;
        }

        /// <summary>
        /// Returns a <see cref="T:System.Windows.DataTemplate"/> based on custom logic.
        /// </summary>
        /// <param name="item"><paramref optional="true" />
        /// The data object for which to select the template.</param>
        /// <param name="container"><paramref optional="true" />
        /// The data-bound object.</param>
        /// <returns>
        /// Returns a <see cref="T:System.Windows.DataTemplate"/> or null. The default value is null.
        /// </returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate result = null;

            if (item != null)
            {
                // A null text or an empty text falls back to the space, which then maps to the
                // "Sb" suffix.
                string firstLetter = " ";
                string value = string.Empty + item;
                if (!string.IsNullOrEmpty(value))
                {
                    // Only the first character picks the template, so each digit position shows a
                    // single character.
                    firstLetter = value.Substring(0, 1);
                }

                // A space cannot be used as a resource key suffix, so it maps to "Sb".
                firstLetter = firstLetter == " " ? "Sb" : firstLetter;

                string resourceName = this.templatePrefix + firstLetter;

                // Templates in the visual ancestors take precedence over the control's own
                // resources, so an application can override the digits.
                result = this.FindTemplateInParent(resourceName);

                if (result == null)
                {
                    result = GaugeHelper.FindResource<DataTemplate>(this.position, resourceName);
                } 
            }

            return result;
        }

        private DataTemplate FindTemplateInParent(string resourceName)
        {
            DataTemplate result = null;
            var ancestors = this.position.GetAncestors<FrameworkElement>();
            foreach (var ancestor in ancestors)
            {
                result = ancestor.TryFindResource(resourceName) as DataTemplate;
                if (result != null)
                {
                    break;
                }
            }
            
            return result;
        }
    }
}
