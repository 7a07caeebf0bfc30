namespace Telerik.BlackDragon.Client.UI.Tabs
{
    using ComponentModel;

    /// <summary>
    /// The definition for a tab.
    /// </summary>
    public class TabDefinition : TabMetadata, ITab
    {
        /// <summary>
        /// Reference comparison in the setter means assigning the same object again raises no
        /// change notification.
        /// </summary>
        private object content;

        /// <summary>
        /// Gets the content of the tab.
        /// </summary>
        public object Content
        {
            get
            {
                return this.content;
            }

            set
            {
                if (this.content != value)
                {
                    this.content = value;
                    this.RaisePropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TabDefinition" /> class.
        /// </summary>
        /// <param name="identifier">The identifier of the tab.</param>
        public TabDefinition(string identifier)
            : base(identifier)
        {
        }
    }
}
