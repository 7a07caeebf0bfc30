namespace Telerik.BlackDragon.Client.UI.Panes
{
    /// <summary>
    /// Base class for the panes.
    /// </summary>
    public abstract class PaneBase : NotificationObject, IPane
    {
        /// <summary>
        /// Gets content that will be placed directly above the pane's content.
        /// </summary>
        public virtual object Header
        {
            // Header, Footer and Content all default to null; derived panes override only the
            // parts they show.
            get { return null; }
        }

        /// <summary>
        /// Gets content that will be placed directly below the pane's content.
        /// </summary>
        public virtual object Footer
        {
            get { return null; }
        }
        /// <summary>
        /// Gets the content of the pane.
        /// </summary>
        public virtual object Content
        {
            get { return null; }
        }
    }
}
