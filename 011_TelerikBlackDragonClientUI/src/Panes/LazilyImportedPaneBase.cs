using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.UI.Panes
{
    /// <summary>
    /// Represents a lazily created pane.
    /// </summary>
    [DebuggerDisplay("Identifier = {Identifier}")]
    public abstract class LazilyImportedPaneBase<TPane, TMetadata> 
        : NotificationObject, IPane, IInteractable
        where TPane : IPane
        where TMetadata : IInteractable
    {
        /// <summary>
        /// Metadata is available without creating the pane; only Value instantiates it.
        /// </summary>
        private readonly Lazy<TPane, TMetadata> pane;

        /// <summary>
        /// Gets the pane.
        /// </summary>
        protected TPane Pane
        {
            get
            {
                // The check must come before touching Value, because reading Value creates the
                // pane; this way the handler is attached exactly once, on creation.
                if (!this.pane.IsValueCreated)
                {
                    // Forwards the inner pane's property changes so bindings on this wrapper
                    // update.
                    this.pane.Value.PropertyChanged += OnPanePropertyChanged;
                }

                return this.pane.Value;
            }
        }

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        protected TMetadata Metadata
        {
            get { return this.pane.Metadata; }
        }

        #region IInteractable

        /// <summary>
        /// Gets the identifier of the pane.
        /// </summary>
        public string Identifier
        {
            // Identifier, Text, ToolTip, ImageUri and the ordering lists come from metadata, so
            // reading them never instantiates the pane.
            get { return this.Metadata.Identifier; }
        }

        /// <summary>
        /// Gets the text of the pane.
        /// </summary>
        public string Text
        {
            get { return this.Metadata.Text; }
        }

        /// <summary>
        ///  Gets the text displayed as the ToolTip of the pane.
        /// </summary>
        public string ToolTip
        {
            get { return this.Metadata.ToolTip; }
        }

        /// <summary>
        /// Gets the string containing the location of the image to be displayed.
        /// </summary>
        public string ImageUri
        {
            get { return this.Metadata.ImageUri; }
        }

        /// <summary>
        /// Gets an IEnumerable containing the objects that can be registered after this one.
        /// </summary>
        public IEnumerable<string> ItemsAfter
        {
            get { return this.Metadata.ItemsAfter; }
        }

        /// <summary>
        /// Gets an IEnumerable containing the objects that can be registered before this one.
        /// </summary>
        public IEnumerable<string> ItemsBefore
        {
            get { return this.Metadata.ItemsBefore; }
        }
        #endregion

        #region IPane Implementation

        /// <summary>
        /// Gets content that will be placed directly above the pane's content.
        /// </summary>
        public object Header
        {
            // Header, Footer and Content go through Pane, so the first read of any of them creates
            // the underlying pane.
            get { return this.Pane.Header; }
        }

        /// <summary>
        /// Gets content that will be placed directly below the pane's content.
        /// </summary>
        public object Footer
        {
            get { return this.Pane.Footer; }
        }

        /// <summary>
        /// Gets the content of the pane.
        /// </summary>
        public object Content
        {
            get { return this.Pane.Content; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see href="LazilyImportedPaneBase"/> class.
        /// </summary>
        public LazilyImportedPaneBase(Lazy<TPane, TMetadata> pane)
        {
            this.pane = pane;
        }

        #region Event handlers

        /// <summary>
        /// Re-raises with the same property name; the inner and wrapper property names must match
        /// for bindings to react.
        /// </summary>
        private void OnPanePropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            this.RaisePropertyChanged(eventArgs.PropertyName);
        }

        #endregion
    }
}
