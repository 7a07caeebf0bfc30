using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.UI
{
	/// <summary>
	/// Represents metadata for a <see cref="ILayout"/>.
	/// </summary>
	public interface ILayoutMetadata : IIdentifiable
	{
		/// <summary>
		/// Gets a value indicating whether this is the default layout.
		/// </summary>
		bool IsDefault { get; }

		/// <summary>
		/// Gets layout transition.
		/// </summary>
		LayoutTransition Transition { get; }        
	}
}
