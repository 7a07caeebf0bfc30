/*
 * Contract that exposes the item names already in use, as a sequence.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    public interface IValidationSupportViewModel
    {
        IEnumerable<string> UsedItemNames { get; }
    }
}
