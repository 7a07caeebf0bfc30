/*
 * Reports a project whose metadata changed, along with the configuration names involved. The
 * sequence is stored as passed.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Project
{
	public class ProjectMetadataChangedEventArgs : EventArgs
	{
		public IProject Project { get; private set; }
		public IEnumerable<string> Configurations { get; private set; }

		public ProjectMetadataChangedEventArgs(IProject project, IEnumerable<string> configurations)
		{
			this.Project = project;
			this.Configurations = configurations;
		}
	}
}
