using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.UI.Tabs
{
    /// <summary>
    /// Tab view model that also receives the interaction context through MEF.
    /// </summary>
    public abstract class InteractionTabViewModelBase<TTab> : TabViewModelBase<TTab>
    {
        [Import]
        public IInteractionContext InteractionContext { get; set; }
    }
}
