/*
 * Static access point to the configuration service. Each read of Current resolves
 * IConfigurationService from the current service locator again; nothing is cached here.
 */
using System.ComponentModel.Composition;
using System.Configuration;
using System.Reactive;
using System.Reactive.Subjects;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Everlive.Configuration;

namespace Telerik.Ice.Client.Configuration
{
	public static class ConfigurationService
	{
		public static IConfigurationService Current
		{
			get
			{
                return Telerik.BlackDragon.Common.ServiceLocation.ServiceLocatorExtensions.GetInstance<IConfigurationService>(Telerik.BlackDragon.Common.ServiceLocation.ServiceLocator.Current);
			}
		}
	}
}
