/*
 * Partial IProjectConfigurationService. Subclasses supply the active configuration name and the
 * active project's metadata. On each read, the base derives the configuration list and the
 * custom-configuration flag from that metadata.
 */
using Telerik.BlackDragon.Client.Project;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.Services
{
	public abstract class ProjectConfigurationServiceBase : IProjectConfigurationService
	{
		public abstract string ActiveConfiguration { get; }

		public IEnumerable<string> Configurations
		{
			get
			{
				// When there is no active metadata, the list is empty instead of null.
				var metadata = GetActiveProjectMetadata();
				if (metadata != null)
					return metadata.Configurations;
				return Enumerable.Empty<string>();
			}
		}

		public bool HasCustomConfigurations
		{
			get
			{
				var metadata = GetActiveProjectMetadata();

				return metadata != null && metadata.HasCustomConfigurations();
			}
		}

		protected abstract IProjectMetadata GetActiveProjectMetadata();

		public event EventHandler ActiveConfigurationChanged;
		protected void RaiseActiveConfigurationChanged()
		{
			// Copies the delegate first, so an unsubscribe on another thread cannot clear it
			// between the check and the call.
			EventHandler handler = this.ActiveConfigurationChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
