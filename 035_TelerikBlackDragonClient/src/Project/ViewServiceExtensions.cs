/*
 * Opens documents in the view service and makes their views active, and closes the views that
 * belong to project items. While a document is being opened, OnViewOpening is handed to
 * EventHelper.HandleOnce together with delegates that attach it to ViewOpening and detach it
 * again, so the view being created can become the active view. Activation afterwards depends on
 * whether the document is already open, still opening, or was just created by the supplied action.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using System.Linq;

namespace Telerik.BlackDragon.Client.Project
{
    public static class ViewServiceExtensions
    {
        public static async Task OpenAndActivateAsync(this IViewService viewService, IProjectItem projectItem)
        {
            if (projectItem.CanOpen())
            {
                // The add and remove lambdas capture this view service, so the handler is attached
                // to ViewOpening and detached from it on this instance only.
                EventHandler<ViewEventArgs> viewOpening = OnViewOpening;
                Action<EventHandler<ViewEventArgs>> eventHandlersAdd = (handler) => viewService.ViewOpening += handler;
                Action<EventHandler<ViewEventArgs>> eventHandlersRemove = (handler) => viewService.ViewOpening -= handler;
                EventHelper.HandleOnce(viewOpening, eventHandlersAdd, eventHandlersRemove);

                await projectItem.OpenDocumentAsync();
            }

            // Runs even when the item cannot be opened, so an item that is already open or still
            // opening is still brought to the front.
            ActiveProjectItem(viewService, projectItem);
        }

        public static async Task OpenAndActivateAsync(this IViewService viewService, FileSystemReference fileSystemReference, Func<Task<IDocument>> openDocumentAction)
        {
            IDocument documentToActive;
            if (viewService.IsFileOpened(fileSystemReference))
            {
                documentToActive = viewService.GetOpenedDocuments().FirstOrDefault(document => document.FileSystemReference == fileSystemReference);
            }
            else
            {
                // The document task is started before the view is requested, and the view service
                // receives the pending task; it is awaited only after OpenViewAsync finishes.
                var documentTask = openDocumentAction();

                EventHandler<ViewEventArgs> viewOpening = OnViewOpening;
                Action<EventHandler<ViewEventArgs>> eventHandlersAdd = (handler) => viewService.ViewOpening += handler;
                Action<EventHandler<ViewEventArgs>> eventHandlersRemove = (handler) => viewService.ViewOpening -= handler;
                EventHelper.HandleOnce(viewOpening, eventHandlersAdd, eventHandlersRemove);

                await viewService.OpenViewAsync(fileSystemReference, documentTask);

                documentToActive = await documentTask;
            }

            viewService.ActivateDocument(documentToActive);
        }

        /// <summary>
        /// An open item activates its document; an item still opening activates the first view
        /// shown for its file; any other item is left alone.
        /// </summary>
        private static void ActiveProjectItem(IViewService viewService, IProjectItem projectItem)
        {
            if (projectItem.IsOpen)
            {
                viewService.ActivateDocument(projectItem.Document);
            }
            else if (projectItem.IsOpening)
            {
                var openedDocument = viewService.GetOpenedDocumentViews(projectItem.FileSystemReference).FirstOrDefault();
                viewService.ActiveView = openedDocument;
            }
        }

        public static void Close(this IViewService viewService, params IProjectItem[] projectItems)
        {
            Close(viewService, projectItems.AsEnumerable());
        }

        /// <summary>
        /// Collects the document views of every given item and of all its IProjectItem descendants,
        /// so closing a folder also closes views of the files under it.
        /// </summary>
        public static void Close(this IViewService viewService, IEnumerable<IProjectItem> projectItems)
        {
            var views = from item in projectItems.SelectMany(i => i.Descendants.OfType<IProjectItem>()).Concat(projectItems)
                        from documentView in viewService.Views.OfType<IDocumentView>()
                        where documentView.Document.GetProjectItem() == item
                        select documentView;
            viewService.TryCloseViews(views, false);
        }

        /// <summary>
        /// The sender must be the view service raising ViewOpening, because it is cast directly to
        /// IViewService.
        /// </summary>
        private static void OnViewOpening(object sender, ViewEventArgs args)
        {
            var viewService = (IViewService)sender;
            viewService.ActiveView = args.View;
        }
    }
}
