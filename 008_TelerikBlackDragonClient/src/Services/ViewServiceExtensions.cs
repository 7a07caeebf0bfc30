using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Contains useful extension methods for the <see cref="IViewService"/>.
    /// </summary>
    public static class ViewServiceExtensions
    {
        /// <summary>
        /// Saves all dirty documents.
        /// </summary>
        /// <param name="viewService">The view service.</param>
        /// <returns>A value indicating whether everything was saved.</returns>
        public static Task<bool> SaveDirtyViews(this IViewService viewService)
        {
            // Only document views whose document is dirty are passed; non-document views are
            // skipped. The sequence is lazy and is evaluated by SaveViews.
            return viewService.SaveViews(viewService.Views.OfType<IDocumentView>().Where(view => view.Document.IsDirty));
        }

        /// <summary>
        /// Closes the specified document views. Document editors will do a final save check before closing themself.
        /// </summary>
        /// <param name="viewService">The view service.</param>
        /// <param name="views">The views to close.</param>
        /// <returns>A value indicating whether all given views were closed.</returns>
        public static Task<bool?> TryCloseViews(this IViewService viewService, IEnumerable<IView> views)
        {
            // The second argument is always true here; this overload exists to pin that value.
            return viewService.TryCloseViews(views, true);
        }

        /// <summary>
        /// Gets the opened document views for the given document.
        /// </summary>
        /// <param name="viewService">The view service.</param>
        /// <param name="document">The document to check for open views.</param>
        /// <returns>The document views.</returns>
        public static IEnumerable<IDocumentView> GetOpenedDocumentViews(this IViewService viewService, IDocument document)
        {
            // The static object.Equals is used, so a null document matches views whose Document is
            // null, and overridden Equals on the document decides the match.
            return viewService.Views.OfType<IDocumentView>().Where(v => Equals(v.Document, document));
        }

        /// <summary>
        /// Gets the opened document views for the given reference.
        /// </summary>
        /// <param name="viewService">The view service.</param>
        /// <param name="reference">The reference to check for open views.</param>
        /// <returns>The document views.</returns>
        public static IEnumerable<IDocumentView> GetOpenedDocumentViews(this IViewService viewService, FileSystemReference reference)
        {
            // This relies on the == operator of FileSystemReference; reference equality applies if
            // it defines none.
            return viewService.Views.OfType<IDocumentView>().Where(view => view.Document.FileSystemReference == reference);
        }

        /// <summary>
        /// Gets all opened documents.
        /// </summary>
        /// <param name="viewService">The view service.</param>
        /// <returns>The opened documents.</returns>
        public static IEnumerable<IDocument> GetOpenedDocuments(this IViewService viewService)
        {
            // Views that are not IDocumentView are skipped. A document open in several views
            // appears once per view.
            return viewService.Views.OfType<IDocumentView>().Select(documentView => documentView.Document);
        }

        /// <summary>
        /// Gets the document of the active view.
        /// </summary>
        /// <param name="viewService">The view service.</param>
        /// <param name="document">The open document or null.</param>
        /// <returns>Whether an opend document was retrived.</returns>
        public static bool TryGetActiveDocument(this IViewService viewService, out IDocument document)
        {
            // The out value is null whenever false is returned, including when the active view is
            // not a document view.
            document = null;

            var view = viewService.ActiveView as IDocumentView;

            if (view != null)
            {
                document = view.Document;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Activates the open view for the given document.
        /// </summary>
        /// <param name="viewService">The view service.</param>
        /// <param name="document">The document.</param>
        public static void ActivateDocument(this IViewService viewService, IDocument document)
        {
            // A null document, or a document with no open view, sets ActiveView to null instead of
            // leaving the current view active.
            IView view = null;

            if (document != null)
            {
                // When several views show the document, the first in Views order is picked.
                view = viewService.GetOpenedDocumentViews(document).FirstOrDefault();
            }

            viewService.ActiveView = view;
        }
    }
}
