/*
 * Exposes an interaction item to the view layer. The constructor rejects null, and the Identifier,
 * Text, ToolTip, ImageUri and VisibilityBehavior getters read the item on every access. Subclasses
 * decide IsVisible and can release resources by overriding Dispose(bool), which the public Dispose
 * calls with true.
 */
using System;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.UI
{
    public abstract class InteractionItemModelBase : ViewModelBase, IInteractionItemContainer, IDisposable
    {
        private readonly IInteractionItem item;

        protected InteractionItemModelBase(IInteractionItem item)
        {
            Argument.MustNotBeNull(item, "item");

            this.item = item;
        }

        public string Identifier
        {
            get { return this.Item.Identifier; }
        }

        public string Text
        {
            get { return this.Item.Text; }
        }

        public string ToolTip
        {
            get { return this.Item.ToolTip; }
        }

        public string ImageUri
        {
            get { return this.Item.ImageUri; }
        }

        public InteractionItemVisibilityBehavior VisibilityBehavior
        {
            get { return this.Item.VisibilityBehavior; }
        }

        public abstract bool IsVisible { get; }

        public IInteractionItem Item
        {
            get { return this.item; }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty by default; an override should do managed cleanup when disposing is true and call
        /// this base method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
