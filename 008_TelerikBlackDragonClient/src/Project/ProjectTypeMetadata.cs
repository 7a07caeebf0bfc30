/*
 * Reads project-type restrictions from export metadata. The attribute stores the GUIDs as strings
 * and exports under IProjectTypeMetadata. The extensions parse those strings into Guid values and
 * test whether they match a project's types.
 */
namespace Telerik.BlackDragon.Client.Project
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using Telerik.BlackDragon.Client.ComponentModel;
	using Telerik.BlackDragon.Common;

	public static class ProjectTypeMetadataExtensions
	{
		public static bool HasProjectTypeGuids(this IProjectTypeMetadata projectTypeMetadata)
		{
			// A null list and an empty list both count as no restriction.
			return projectTypeMetadata.ProjectTypeGuids != null
				&& projectTypeMetadata.ProjectTypeGuids.Any();
		}

		public static IEnumerable<Guid> GetProjectTypeGuids(this IProjectTypeMetadata projectTypeMetadata)
		{
			if (projectTypeMetadata.ProjectTypeGuids != null)
			{
				// Guid.Parse throws FormatException on a malformed string; ToArray parses every
				// string here, during this call.
				return projectTypeMetadata.ProjectTypeGuids
					.Select(Guid.Parse)
					.ToArray();
			}

			return Enumerable.Empty<Guid>();
		}

		/// <summary>
		/// Metadata that names no project types applies to every project; otherwise one of its
		/// types must be among the project's.
		/// </summary>
		public static bool IsSupportedProjectType(this IProjectTypeMetadata projectTypeMetadata, IEnumerable<Guid> projectTypeGuids)
		{
			// Example: metadata {A,B} with project {B,C} intersects to {B} and gives true; the
			// same metadata with no project GUIDs gives false.
			return !projectTypeMetadata.HasProjectTypeGuids()
				|| projectTypeMetadata.GetProjectTypeGuids().Intersect(projectTypeGuids).Any();
		}
	}
	
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false)]
	[MetadataAttribute]
	public class ProjectTypeAttribute : ExportAttribute, IProjectTypeMetadata
	{
		public IEnumerable<string> ProjectTypeGuids { get; private set; }

		/// <summary>
		/// Passing no arguments gives an empty array, so the metadata applies to every project
		/// type.
		/// </summary>
		public ProjectTypeAttribute(params string[] projectTypeGuids) : base(typeof(IProjectTypeMetadata))
		{
			this.ProjectTypeGuids = projectTypeGuids;
		}
	}
}
