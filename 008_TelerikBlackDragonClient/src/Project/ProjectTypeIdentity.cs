/*
 * Identifies a project type by its GUIDs; Equals(object) delegates to the IEquatable overload, and
 * the hash ignores GUID order.
 */
namespace Telerik.BlackDragon.Client.Project
{
	using System;
	using System.Collections.Generic;

	public partial class ProjectTypeIdentity : IEquatable<ProjectTypeIdentity>
	{
		private readonly IEnumerable<Guid> projectTypeGuids;

		public IEnumerable<Guid> ProjectTypeGuids
		{
			get { return this.projectTypeGuids; }
		}

		public ProjectTypeIdentity(IEnumerable<Guid> projectTypeGuids)
		{
			this.projectTypeGuids = projectTypeGuids;
		}

		public override bool Equals(object otherInstance)
		{
			return this.Equals(otherInstance as ProjectTypeIdentity);
		}

		public override int GetHashCode()
		{
			// XOR makes the hash independent of order: {A,B} and {B,A} match, an empty set gives
			// 0, and a GUID listed twice cancels itself out.
			int hashSum = 0;

			foreach (var projectTypeGuid in this.projectTypeGuids)
			{
				hashSum ^= projectTypeGuid.GetHashCode();
			}

			return hashSum;
		}
	}
}
