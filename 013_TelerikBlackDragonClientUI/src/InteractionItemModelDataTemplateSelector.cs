/*
 * Picks a data template by the item's runtime type: CommandTemplate for a CommandModel and
 * CommandGroupTemplate for a CommandGroupModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
    public class InteractionItemModelDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CommandTemplate { get; set; }

        public DataTemplate CommandGroupTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CommandModel)
            {
                return this.CommandTemplate;
            }

            if (item is CommandGroupModel)
            {
                return this.CommandGroupTemplate;
            }

            // Any other item, including null, gets no template from this selector.
            return null;
        }
    }
}
