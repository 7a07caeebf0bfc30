/*
 * Defines the routed identifiers for a solution, an application, a project and an application
 * project, each adding a name or an app id to SolutionInfo. SolutionSpaceName is optional; when
 * set, the string form is a path joined with the platform separator, as in space/solution/project.
 * Equality and hashing use only the solution and space names, so extra fields of subclasses such
 * as ProjectName or AppId do not take part in them.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.IO;
    using Telerik.BlackDragon.Common.Data.Tap;
    using Telerik.BlackDragon.Common.Data.Tracing;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [RoutedContract]
    public class SolutionInfo : ISolutionSpaceInfo
    {
        public const string TemporarySolutionSpaceName = "Private_Build_Folder";

        [RoutedMember]
        [LogFormat(Name = "projectName")]
        public string SolutionName { get; set; }

        public string SolutionSpaceName { get; set; }

        public SolutionInfo()
        {
        }

        public SolutionInfo(string solutionSpaceName, string solutionName)
        {
            // Only the solution name is required; a null space name is allowed and means that
            // there is no space.
            Argument.MustNotBeNull(solutionName, "solutionName");

            this.SolutionSpaceName = solutionSpaceName;
            this.SolutionName = solutionName;
        }

        public SolutionInfo(string solutionName)
            : this(null, solutionName)
        {
        }

        public override string ToString()
        {
            if (this.SolutionSpaceName != null)
            {
                // Joins with the platform path separator, for example "space" and "sol" give
                // "space\sol" on Windows.
                return Path.Combine(this.SolutionSpaceName, this.SolutionName);
            }

            return this.SolutionName;
        }

        public override int GetHashCode()
        {
            var hash = 17;

            // Combines the two name hashes with the 17 and 23 multipliers: with a null space the
            // result is (17*23 + hash(SolutionName))*23 + 0, and overflow wraps in the default
            // unchecked context.
            hash = hash * 23 + (this.SolutionName != null ? this.SolutionName.GetHashCode() : 0);
            hash = hash * 23 + (this.SolutionSpaceName != null ? this.SolutionSpaceName.GetHashCode() : 0);

            return hash;
        }

        public bool Equals(SolutionInfo value)
        {
            if (ReferenceEquals(null, value))
            {
                return false;
            }

            if (ReferenceEquals(this, value))
            {
                return true;
            }

            // object.Equals treats two null names as equal, so two default instances are equal.
            return object.Equals(this.SolutionName, value.SolutionName) && object.Equals(this.SolutionSpaceName, value.SolutionSpaceName);
        }

        public override bool Equals(object obj)
        {
            var value = obj as SolutionInfo;
            // The as cast also accepts subclasses, so a ProjectInfo can be equal to a SolutionInfo
            // with the same two names.
            if (value == null)
            {
                return false;
            }

            return this.Equals(value);
        }
    }

    [RoutedContract]
    public class ApplicationInfo : SolutionInfo, IApplicationInfo
    {
        [RoutedMember]
        [LogFormat(Name = "appId")]
        public string AppId { get; set; }

        public bool IsMigrated
        {
            // True when there is no solution space, whether it is null or empty.
            get { return string.IsNullOrEmpty(this.SolutionSpaceName); }
        }

        /// <summary>
        /// Copies the app id and both names and adds the given project name; a later change here
        /// does not reach the result.
        /// </summary>
        public ApplicationProjectInfo GetProjectInfo(string projectName)
        {
            return new ApplicationProjectInfo
            {
                AppId = this.AppId,
                SolutionSpaceName = this.SolutionSpaceName,
                SolutionName = this.SolutionName,
                ProjectName = projectName
            };
        }
    }

    [RoutedContract]
    public class ProjectInfo : SolutionInfo
    {
        [RoutedMember]
        public string ProjectName { get; set; }

        public ProjectInfo()
        {
        }

        public ProjectInfo(string solutionSpaceName, string solutionName, string projectName)
            : base(solutionSpaceName, solutionName)
        {
            // Checked only after the base constructor has already checked solutionName.
            Argument.MustNotBeNull(projectName, "projectName");
            this.ProjectName = projectName;
        }

        public ProjectInfo(string solutionName, string projectName)
            : this(null, solutionName, projectName)
        {
        }

        public override string ToString()
        {
            // Adds the project name as a last path segment, after the space and solution segments.
            return Path.Combine(base.ToString(), this.ProjectName);
        }
    }

    [RoutedContract]
    public class ApplicationProjectInfo : ProjectInfo, IApplicationProjectInfo
    {
        [RoutedMember]
        [LogFormat(Name = "appId")]
        public string AppId { get; set; }

        public ApplicationInfo ToApplicationInfo()
        {
            // Drops ProjectName; the reverse of ApplicationInfo.GetProjectInfo.
            return new ApplicationInfo
            {
                AppId = this.AppId,
                SolutionSpaceName = this.SolutionSpaceName,
                SolutionName = this.SolutionName
            };
        }

        /// <summary>
        /// base.ToString already ends with the project name, so the result is the same path, as in
        /// "space/solution/project".
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }

    public static class SolutionInfoExtensions
    {
        public static T GetApplicationInfo<T>(this SolutionInfo solutionInfo)
            where T : class, IApplicationInfo
        {
            // Gives null when the instance is not a T, and also when it is a T without an AppId,
            // so a non-null result always carries an app id.
            var applicationInfo = solutionInfo as T;
            if (applicationInfo != null && applicationInfo.AppId != null)
            {
                return applicationInfo;
            }

            return null;
        }
    }
}
