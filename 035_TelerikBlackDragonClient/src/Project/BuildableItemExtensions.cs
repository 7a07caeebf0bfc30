/*
 * Builds an item without the caller preparing a request, by passing a new default
 * BuildRequestData.
 */
using Telerik.BlackDragon.Common.Data;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Project
{
	public static class BuildableItemExtensions
	{
		public static Task<BuildResultData> Build(this IBuildableItem item)
		{
			return item.Build(new BuildRequestData());
		}
	}
}
