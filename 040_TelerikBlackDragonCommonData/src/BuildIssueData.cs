using System;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Uniquely identifying information for a build warning or error.
    /// </summary>
    public class BuildIssueData : IEquatable<BuildIssueData>
    {
        /// <summary>
        /// The code of the warning or error.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// The build file in which the warning or error occurred.
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// The project associated with <see cref="File"/>.
        /// </summary>
        public string ProjectFile { get; set; }

        /// <summary>
        /// The name of the target which contains the task that logged the warning or error.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// The text of the warning or error.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The line number within <see cref="File"/> where the warning or error occurred.
        /// </summary>
        public int LineNumber { get; set; }

        /// <summary>
        /// The column number within <see cref="File"/> where the warning or error occurred.
        /// </summary>
        public int ColumnNumber { get; set; }

        /// <summary>
        /// The End line number within <see cref="File"/> where the warning or error occurred.
        /// </summary>
        public int EndLineNumber { get; set; }

        /// <summary>
        /// The End column number within <see cref="File"/> where the warning or error occurred.
        /// </summary>
        public int EndColumnNumber { get; set; }

        /// <summary>
        /// Indicates whether this error has occured because some other error was also logged prior to it.
        /// This flag indicates that this is the actual error, rather than a subsequent one "caused" by the first one.
        /// It is metadata, used mainly for filtering, and is not considered as part of the issue identity.
        /// </summary>
        public bool IsRealError { get; set; }

        /// <summary>
        /// Equality ignores IsRealError. GetHashCode uses the same members as Equals, so hash-based
        /// collections group equal issues together.
        /// </summary>
        public bool Equals(BuildIssueData other)
        {
            // IsRealError does not automatically mean that two issues are the same, nor the other way around.
            // It is usually a sign of some other paired error, so it escapes our comparison.
            return !ReferenceEquals(other, null) &&
                   Equals(File, other.File) &&
                   Equals(Code, other.Code) &&
                   Equals(ProjectFile, other.ProjectFile) &&
                   Equals(Target, other.Target) &&
                   Equals(Message, other.Message) &&
                   Equals(LineNumber, other.LineNumber) &&
                   Equals(ColumnNumber, other.ColumnNumber) &&
                   Equals(EndLineNumber, other.EndLineNumber) &&
                   Equals(EndColumnNumber, other.EndColumnNumber);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + (File != null ? File.GetHashCode() : 0);
                hash = hash * 23 + (Code != null ? Code.GetHashCode() : 0);
                hash = hash * 23 + (ProjectFile != null ? ProjectFile.GetHashCode() : 0);
                hash = hash * 23 + (Target != null ? Target.GetHashCode() : 0);
                hash = hash * 23 + (Message != null ? Message.GetHashCode() : 0);
                hash = hash * 23 + LineNumber;
                hash = hash * 23 + ColumnNumber;
                hash = hash * 23 + EndLineNumber;
                hash = hash * 23 + EndColumnNumber;
                return hash;
            }
        }
    }
}
