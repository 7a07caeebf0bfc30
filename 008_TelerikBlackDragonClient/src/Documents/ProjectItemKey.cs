/*
 * Identifies a project item by its own file reference together with its project's reference. Two
 * keys are equal when both references are equal, and the equality methods, hash code and operators
 * follow that rule. Both references are fixed after construction, so a key's hash stays stable
 * while it sits in a dictionary.
 */
using System;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents
{
    public class ProjectItemKey : IUniqueKey<ProjectItemKey>, IEquatable<ProjectItemKey>
    {
        public ProjectItemKey(
            FileSystemReference fileSystemReference,
            FileSystemReference projectFileSystemReference)
        {
            this.FileSystemReference = fileSystemReference;
            this.ProjectFileSystemReference = projectFileSystemReference;
        }

        public FileSystemReference FileSystemReference { get; private set; }

        public FileSystemReference ProjectFileSystemReference { get; private set; }

        public bool Equals(ProjectItemKey value)
        {
            if (value == null)
            {
                return false;
            }

            // object.Equals treats two null references as equal, so keys with missing references
            // still compare.
            return object.Equals(this.FileSystemReference, value.FileSystemReference)
                && object.Equals(this.ProjectFileSystemReference, value.ProjectFileSystemReference);
        }

        public override bool Equals(object obj)
        {
            ProjectItemKey other = (obj as ProjectItemKey);
            if (other == null)
            {
                return false;
            }

            return this.Equals(other);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            // A null reference adds 0; with hashes 5 and 7 the result is (17*23+5)*23+7 = 9115.
            hash = hash * 23 + (this.FileSystemReference != null ? this.FileSystemReference.GetHashCode() : 0);
            hash = hash * 23 + (this.ProjectFileSystemReference != null ? this.ProjectFileSystemReference.GetHashCode() : 0);
            return hash;
        }

        public static bool operator ==(ProjectItemKey left, ProjectItemKey right)
        {
            return object.Equals(left, right);
        }

        public static bool operator !=(ProjectItemKey left, ProjectItemKey right)
        {
            return !(left == right);
        }
    }
}
