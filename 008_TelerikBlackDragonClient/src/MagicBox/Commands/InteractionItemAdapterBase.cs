/*
 * Wraps an IInteractable and forwards each of its members shown here (identifier, text, tooltip,
 * image URI and the before/after ordering lists) to it, so derived adapters present another item's
 * data under a second interface.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.MagicBox.Commands
{
    internal abstract class InteractionItemAdapterBase : IInteractable
    {
        private readonly IInteractable item;

        public string Identifier
        {
            get { return this.item.Identifier; }
        }

        public string Text
        {
            get { return this.item.Text; }
        }

        public string ToolTip
        {
            get { return this.item.ToolTip; }
        }

        public string ImageUri
        {
            get { return this.item.ImageUri; }
        }

        public IEnumerable<string> ItemsAfter
        {
            get { return this.item.ItemsAfter; }
        }

        public IEnumerable<string> ItemsBefore
        {
            get { return this.item.ItemsBefore; }
        }

        /// <summary>
        /// The item is stored without a null check; with null, every property getter throws when
        /// read.
        /// </summary>
        protected InteractionItemAdapterBase(IInteractable item)
        {
            this.item = item;
        }
    }
}
