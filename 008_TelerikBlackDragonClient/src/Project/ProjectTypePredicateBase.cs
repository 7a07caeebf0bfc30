/*
 * Base predicate that filters exports by the current project's type GUIDs. Derived classes set
 * ProjectTypeIdentity, and only a change by Equals raises ConditionChanged.
 */
namespace Telerik.BlackDragon.Client.Project
{
	using System;
	using System.ComponentModel.Composition;
	using System.Linq;
	using Telerik.BlackDragon.Client.ComponentModel;

	public abstract class ProjectTypePredicateBase : InteractionPredicateBase<IProjectTypeMetadata>
	{
		private ProjectTypeIdentity projectTypeIdentity;

		protected ProjectTypeIdentity ProjectTypeIdentity
		{
			get
			{
				return this.projectTypeIdentity;
			}
			set
			{
				// object.Equals handles null on either side, and an identity with the same GUIDs
				// compares equal, so it does not fire again.
				if (!object.Equals(this.projectTypeIdentity, value))
				{
					this.projectTypeIdentity = value;

					this.RaiseConditionChanged();
				}
			}
		}

		protected override bool IsSupportedCore(IProjectTypeMetadata projectTypeMetadata)
		{
			var projectTypeGuids = Enumerable.Empty<Guid>();

			// With no identity set, the GUID list is empty, so only metadata that names no project
			// types passes.
			if (this.projectTypeIdentity != null)
			{
				projectTypeGuids = this.projectTypeIdentity.ProjectTypeGuids;
			}

			return projectTypeMetadata.IsSupportedProjectType(projectTypeGuids);
		}
	}
}
