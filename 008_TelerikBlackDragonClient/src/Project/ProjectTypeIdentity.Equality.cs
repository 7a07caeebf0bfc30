namespace Telerik.BlackDragon.Client.Project
{
	using System.Linq;

	public partial class ProjectTypeIdentity
	{
		/// <summary>
		/// Two identities are equal when they hold the same project type GUIDs, in any order, as
		/// the hash code assumes.
		/// </summary>
		public bool Equals(ProjectTypeIdentity other)
		{
			if (object.ReferenceEquals(other, null))
			{
				return false;
			}

			return object.ReferenceEquals(this, other)
				|| (!this.projectTypeGuids.Except(other.projectTypeGuids).Any()
					&& !other.projectTypeGuids.Except(this.projectTypeGuids).Any());
		}
	}
}
