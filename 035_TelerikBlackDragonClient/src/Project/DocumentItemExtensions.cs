/*
 * Helpers for document items: type tests, and the service provider found by walking up from item
 * to project to solution. Navigator expansion and selection calls are routed through that
 * provider. An item and its descendants can also be filtered by document type. The navigator
 * helpers need the item to be a solution, a project or a project item, since only these kinds
 * reach a provider.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Project
{
    public static class DocumentItemExtensions
    {
        public static IServiceProvider GetServiceProvider(this IDocumentItem documentItem)
        {
            if (documentItem is ISolution)
            {
                return ((ISolution)documentItem).ServiceProvider;
            }

            if (documentItem is IProject)
            {
                return ((IProject)documentItem).Solution.ServiceProvider;
            }

            if (documentItem is IProjectItem)
            {
                return ((IProjectItem)documentItem).Project.Solution.ServiceProvider;
            }

            // Any other kind of item yields null.
            return null;
        }

        public static bool IsDirectory(this IDocumentItem documentItem)
        {
            return documentItem is IDirectoryProjectItem;
        }

        public static bool IsFile(this IDocumentItem documentItem)
        {
            return documentItem is IFileProjectItem;
        }

        public static bool IsSolution(this IDocumentItem documentItem)
        {
            return documentItem is ISolution;
        }

        public static bool IsProject(this IDocumentItem documentItem)
        {
            return documentItem is IProject;
        }

        public static bool IsExpanded(this IDocumentItem documentItem)
        {
            return documentItem.NavigatorService().IsExpanded(documentItem);
        }

        public static bool IsSelected(this IDocumentItem documentItem)
        {
            return documentItem.NavigatorService().IsSelected(documentItem);
        }

        public static void ToggleExpansionState(this IDocumentItem documentItem)
        {
            documentItem.NavigatorService().ToggleExpansionState(documentItem);
        }

        public static void ToggleSelectionState(this IDocumentItem documentItem)
        {
            documentItem.NavigatorService().ToggleSelectionState(documentItem);
        }

        /// <summary>
        /// The navigator is resolved again on every call, so each helper uses whatever service the
        /// provider returns at that moment.
        /// </summary>
        private static IProjectNavigatorService NavigatorService(this IDocumentItem documentItem)
        {
            return documentItem.GetServiceProvider().GetService<IProjectNavigatorService>();
        }

        public static bool AreDescendantsOrSelfOfType<TDocumentType>(this IDocumentItem documentItem)
            where TDocumentType : IDocumentType
        {
            // Any stops at the first match.
            return documentItem.GetDescendantsAndSelfOfType<TDocumentType>().Any();
        }

        public static IEnumerable<IProjectItem> GetDescendantsAndSelfOfType<TDocumentType>(this IDocumentItem documentItem)
            where TDocumentType : IDocumentType
        {
            // The item itself comes first, then its descendants. IsOfType drops anything that is
            // not a project item, so the cast cannot fail. For example, a solution holding one
            // matching file yields only that file.
            return new[] {documentItem}
                .Concat(documentItem.Descendants)
                .Where(IsOfType<TDocumentType>)
                .Cast<IProjectItem>();
        }

        public static bool IsOfType<TDocumentType>(this IDocumentItem documentItem)
            where TDocumentType : IDocumentType
        {
            var projectItem = documentItem as IProjectItem;

            // This tests the runtime type of the item's document type, so subclasses of
            // TDocumentType also match.
            return projectItem != null && projectItem.DocumentType is TDocumentType;
        }
    }
}
