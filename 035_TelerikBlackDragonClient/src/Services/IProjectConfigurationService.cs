/*
 * Declares the active and available project build configurations, whether custom ones exist, and
 * an event for active-configuration changes.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IProjectConfigurationService
	{
		event EventHandler ActiveConfigurationChanged;

		string ActiveConfiguration { get; }

		IEnumerable<string> Configurations { get; }

		bool HasCustomConfigurations { get; }
	}
}
