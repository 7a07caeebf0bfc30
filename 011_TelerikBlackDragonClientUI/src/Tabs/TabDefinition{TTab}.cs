namespace Telerik.BlackDragon.Client.UI.Tabs
{
    using System;
    using System.ComponentModel.Composition;
    using ComponentModel;

    /// <summary>
    /// The definition for a tab.
    /// </summary>
    /// <typeparam name="TTab">Type of tab.</typeparam>
    public class TabDefinition<TTab> : TabMetadata, ITab
    {
        /// <summary>
        /// The exported tab is created on first read of Content, not when the definition is built.
        /// </summary>
        private readonly Lazy<TTab> import;

        /// <summary>
        /// Gets the content of the tab.
        /// </summary>
        public object Content
        {
            get
            {
                return this.import.Value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TabDefinition&lt;TTab&gt;" /> class.
        /// </summary>
        /// <param name="import">An import for a tab.</param>
        public TabDefinition(Lazy<TTab, IInteractable> import)
            : base(import.Metadata)
        {
            // Metadata is copied from the import in the base call, so it is available without
            // creating the tab.
            this.import = import;
        }
    }
}
