/*
 * Concrete adapter that builds each model through the ToInteractionItemModelBase extension. Models
 * are made only for Command and CommandGroup items; every other item yields null.
 */
using Telerik.BlackDragon.Client.CommandModel;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.UI
{
    public class InteractionItemAdapter : InteractionItemAdapterBase
    {
        public InteractionItemAdapter(IEnumerable<IInteractionItem> interactionItems)
            : base(interactionItems)
        {
        }

        protected override InteractionItemModelBase CreateInteractionModelCore(IInteractionItem interactionItem)
        {
            return interactionItem.ToInteractionItemModelBase();
        }
    }
}
