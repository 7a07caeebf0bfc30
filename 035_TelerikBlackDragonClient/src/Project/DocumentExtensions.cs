/*
 * Links a document to its project item through one fixed key in the document's property bag.
 * Setting the item, reading it and looking up its key all use that entry, and a document without
 * the entry still yields a key.
 */
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
    public static class DocumentExtensions
    {
        private const string ProjectItemPropertyName = "ProjectItem";

        public static ProjectItemKey GetProjectItemKey(this IDocument document)
        {
            Argument.MustNotBeNull(document, "document");

            object projectItemKey;
            if (document.Properties.TryGetValue(ProjectItemPropertyName, out projectItemKey))
            {
                // The stored value is cast, so any value under this key that is not an
                // IProjectItem throws.
                return ((IProjectItem)projectItemKey).ProjectItemKey;
            }

            // The fallback key is the document's own reference paired with a directory reference
            // whose path is empty.
            return new ProjectItemKey(document.FileSystemReference, FileSystemReference.CreateDirectory(string.Empty));
        }

        public static void SetProjectItem(this IDocument document, IProjectItem projectItem)
        {
            document.Properties[ProjectItemPropertyName] = projectItem;
        }

        public static IProjectItem GetProjectItem(this IDocument document)
        {
            IProjectItem projectItem;

            DocumentExtension.TryGetProperty(document, ProjectItemPropertyName, out projectItem);

            return projectItem;
        }
    }
}
