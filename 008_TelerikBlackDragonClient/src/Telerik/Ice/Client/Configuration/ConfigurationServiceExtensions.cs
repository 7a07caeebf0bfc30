/*
 * Awaits the shared remote-sections task and looks up the section by T, which must be the
 * interface it was registered under, such as IRemoteGeneralSection.
 */
using System.ComponentModel.Composition;
using System.Configuration;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Everlive.Configuration;

namespace Telerik.Ice.Client.Configuration
{
	public static class ConfigurationServiceExtensions
	{
		public static async Task<T> GetRemoteSectionAsync<T>(this IConfigurationService configurationService)
		{
			IRemoteSections sections = await configurationService.GetRemoteSectionsAsync();
			return sections.GetSection<T>();
		}
	}
}
