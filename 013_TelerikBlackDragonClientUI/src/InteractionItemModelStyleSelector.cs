/*
 * Picks a style by the item's runtime type: CommandStyle for a CommandModel and CommandGroupStyle
 * for a CommandGroupModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
    public class InteractionItemModelStyleSelector : StyleSelector
    {
        public Style CommandStyle { get; set; }

        public Style CommandGroupStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is CommandModel)
            {
                return this.CommandStyle;
            }

            if (item is CommandGroupModel)
            {
                return this.CommandGroupStyle;
            }

            // Any other item, including null, gets no style from this selector.
            return null;
        }
    }
}
