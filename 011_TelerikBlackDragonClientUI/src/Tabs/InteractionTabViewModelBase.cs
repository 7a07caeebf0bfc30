using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Collections;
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

        /// <summary>
        /// An imported tab becomes a tab only when the interaction context supports its metadata (for
        /// example the project type it is exported for). The context is read when the imports arrive,
        /// after MEF has set it.
        /// </summary>
        protected override ImportCollectionAdapter<TTab, IInteractable, ITab> CreateItemsAdapter()
        {
            return new ImportCollectionAdapter<TTab, IInteractable, ITab>(this.ProtectedItems, this.CreateTab, metadata => this.InteractionContext.IsSupported(metadata));
        }
    }
}
