namespace Telerik.BlackDragon.Client.UI.Services
{
    /// <summary>
    /// Allows to change the currently active <see cref="ILayout"/>.
    /// </summary>
    public interface ILayoutService
    {
        /// <summary>
        /// Carries the identifier of the new layout.
        /// </summary>
        event System.EventHandler<System.EventArgs<string>> LayoutChanged;

        /// <summary>
        /// Changes the layout.
        /// </summary>
        /// <param name="layoutIdentifier">The layout identifier.</param>		
        void ChangeLayout(string layoutIdentifier);

		/// <summary>
		/// Shows the layout whose metadata is marked IsDefault.
		/// </summary>
		void InitializeDefaultLayout();
    }
}
