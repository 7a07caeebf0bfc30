/*
 * Shortcuts for adding or updating an adornment when no location matters. Both pass a default
 * Point, which is (0,0), together with the given placement to the full service method.
 */
using System.Windows;
using Telerik.BlackDragon.Client.UI.Editor;

namespace Telerik.BlackDragon.Client.UI.Services
{
	public static class AdornmentServiceExtensions
	{
		public static bool AddAdornment<TContainer, TAdornment>(this IAdornmentService<TContainer, TAdornment> service, TContainer container, TAdornment adornment, AdornmentPlacement placement)
		{
			return service.AddAdornment(container, adornment, new Point(), placement);
		}

		public static bool UpdateAdornment<TContainer, TAdornment>(this IAdornmentService<TContainer, TAdornment> service, TContainer container, TAdornment adornment, AdornmentPlacement placement)
		{
			return service.UpdateAdornment(container, adornment, new Point(), placement);
		}
	}
}
