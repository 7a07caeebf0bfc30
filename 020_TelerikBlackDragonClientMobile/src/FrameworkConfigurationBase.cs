/*
 * Base for framework configuration parts. Once MEF has satisfied the imports, OnImportsSatisfied
 * derives the local JSON path and the remote URIs from the server address and the subclass's
 * relative path and file name. Those three properties stay null until that call.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Mobile
{
	public abstract class FrameworkConfigurationBase : IFrameworkConfiguration, IPartImportsSatisfiedNotification
	{
		[Import]
		public IConfigurationService ConfigurationService { get; set; }

		public abstract string LocalResourcesPath { get; }
		public string JsonLocalPath { get; private set; }

		public Uri ResourcesRemoteUri { get; private set; }
		public Uri JsonRemoteUri { get; private set; }

		protected abstract string JsonFileName { get; }
		protected abstract string FrameworkResourcesRelativePath { get; }

		public virtual void OnImportsSatisfied()
		{
			JsonLocalPath = Path.Combine(LocalResourcesPath, JsonFileName);

			// The platform separator becomes the alternate one for use in a URI, so on Windows
			// "a\b" becomes "a/b".
			ResourcesRemoteUri = new Uri(ConfigurationService.GeneralSection.ServerAddress + "/" + FrameworkResourcesRelativePath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
			JsonRemoteUri = new Uri(ResourcesRemoteUri + "/" + JsonFileName);
		}
	}
}
