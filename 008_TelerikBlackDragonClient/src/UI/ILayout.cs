namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Represents a BlackDragon layout.
    /// </summary>
	public interface ILayout
    {
        /// <summary>
        /// Chooses the animation based on the layout being left.
        /// </summary>
        LayoutTransition GetTransition(ILayoutMetadata previousLayout);
    }
}
