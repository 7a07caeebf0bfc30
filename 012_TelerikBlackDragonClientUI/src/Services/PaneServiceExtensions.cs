/*
 * Finds a pane by identifier. Panes that don't implement IIdentifiable are skipped, no match gives
 * the default value, and more than one match makes SingleOrDefault throw.
 */
using System.Linq;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.Panes;

namespace Telerik.BlackDragon.Client.UI.Services
{
	public static class PaneServiceExtensions
	{
		public static TPane Find<TPane>(this IPaneService<TPane> service, string identifier)
			where TPane : IPane
		{
			return service
				.Panes
				.OfType<IIdentifiable>()
				.Where(pane => pane.Identifier == identifier)
				.Cast<TPane>()
				.SingleOrDefault();
		}
	}
}
