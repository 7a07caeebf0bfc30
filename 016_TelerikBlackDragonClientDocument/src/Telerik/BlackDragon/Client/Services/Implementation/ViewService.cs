/*
 * Tracks open views, the active view and the files those views show, and raises events as views
 * open, close and change. OpenViewAsync shows a loading placeholder first, then swaps it for the
 * document's default view once the load task finishes. TryCloseViews may ask to save dirty
 * documents before closing. Saving validates the documents first and refuses to save if any has
 * errors. Views are removed from the list through CloseViewCore, which keeps the active view and
 * the file set in step and disposes the removed view.
 */
namespace Telerik.BlackDragon.Client.Services.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using Common;
    using Common.IO;
    using Core;
    using Documents;

    [Export(typeof(IViewService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ViewService : IViewService
    {
        /// <summary>
        /// Files shown by open document views. This is kept in step with renames, so IsFileOpened
        /// answers for the current name.
        /// </summary>
        private readonly HashSet<FileSystemReference> openedFiles;
        private readonly IList<IView> views;
        private IView activeView;

        public ViewService()
        {
            this.views = new List<IView>();
            this.openedFiles = new HashSet<FileSystemReference>();
        }

        public event EventHandler<ViewEventArgs> ViewOpening;

        public event EventHandler<ViewChangedEventArgs> ViewOpened;

        public event EventHandler<ViewEventArgs> ViewClosed;

        public event EventHandler<ViewChangedEventArgs> ActiveViewChanged;

        public IView ActiveView
        {
            get
            {
                return this.activeView;
            }

            set
            {
                // object.Equals copes with null on either side, so assigning the current view
                // again, including null to null, raises no event.
                if (!object.Equals(this.activeView, value))
                {
                    this.SetActiveView(value);
                }
            }
        }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public IServiceProvider ServiceProvider { get; set; }

        public IEnumerable<IView> Views
        {
            get
            {
                return this.views;
            }
        }

        public async Task OpenViewAsync(FileSystemReference itemReference, Task<IDocument> loadingDocumentTask)
        {
            // A placeholder view stands in the list while the real document loads, so ViewOpening
            // listeners have something to show at once.
            var loadingDocument = new LoadingDocument(itemReference);
            var loadingDocumentView = new LoadingDocumentView(loadingDocument, this.ServiceProvider);

            this.views.Add(loadingDocumentView);
            this.OnViewOpening(new ViewEventArgs(loadingDocumentView));

            var document = await loadingDocumentTask;

            // Removes and disposes the placeholder without raising ViewClosed. This also moves
            // ActiveView to the first remaining view, or to null when none is left.
            this.CloseViewCore(loadingDocumentView);

            var documentView = document.CreateDefaultView();

            this.views.Add(documentView);
            // Registers the file and subscribes to renames. The new view is added to the list but
            // is not made active here.
            this.OpenDocumentView(documentView);

            // The event pairs the placeholder, as the old view, with the real view as the new one.
            this.OnViewOpened(new ViewChangedEventArgs(loadingDocumentView, documentView));
        }

        public bool IsFileOpened(FileSystemReference file)
        {
            return this.openedFiles.Contains(file);
        }

        /// <summary>
        /// Returns false without saving when validation fails.
        /// </summary>
        public Task<bool> SaveViews(IEnumerable<IView> views)
        {
            if (this.TryValidateViews(views))
            {
                return this.SaveViewsCore(views);
            }

            return TaskCompletionSource.New(false);
        }

        public Task<bool?> TryCloseViews(IEnumerable<IView> views, bool showConfirmation)
        {
            // Only document views can be dirty, so other views in the list close without any
            // prompt.
            var dirtyViews = views.OfType<IDocumentView>().Where(view => view.Document.IsDirty);
            Task<bool?> dirtyViewsTask;
            if (dirtyViews.Any() && showConfirmation)
            {
                dirtyViewsTask = this.ShowSaveConfirmationDialog(dirtyViews);
            }
            else
            {
                // With no prompt wanted, or nothing dirty, the result is true and all passed views
                // close without saving.
                dirtyViewsTask = TaskCompletionSource.New<bool?>(true);
            }

            return dirtyViewsTask.ContinueOnSynchronizationContextWith(t =>
                                                                           {
                                                                               // A null result means the user cancelled, so nothing
                                                                               // closes. True (saved) and false (discarded) both
                                                                               // close every passed view.
                                                                               if (t.Result != null)
                                                                               {
                                                                                   // The views are copied first because CloseView
                                                                                   // removes from this.views. If the caller passed
                                                                                   // Views itself, looping over it while removing from
                                                                                   // it would throw.
                                                                                   var viewsCopy = views.ToList();
                                                                                   this.CloseViews(viewsCopy);
                                                                               }

                                                                               return t.Result;
                                                                           });
        }

        private void OpenDocumentView(IView view)
        {
            var documentView = view as IDocumentView;
            if (documentView != null)
            {
                this.openedFiles.Add(documentView.Document.FileSystemReference);
                documentView.Document.Renamed += this.OnDocumentRenamed;
            }
        }

        private void CloseDocumentView(IView view)
        {
            var documentView = view as IDocumentView;
            if (documentView != null)
            {
                this.openedFiles.Remove(documentView.Document.FileSystemReference);
                documentView.Document.Renamed -= this.OnDocumentRenamed;
            }
        }

        private void OnDocumentRenamed(object sender, DocumentRenamedEventArgs e)
        {
            this.openedFiles.Remove(e.OldName);
            this.openedFiles.Add(e.NewName);
        }

        private void SetActiveView(IView newView)
        {
            var changedView = this.activeView;
            this.activeView = newView;

            if (newView != null)
            {
                // The new view hears Activated before listeners get ActiveViewChanged. A null view
                // gets no call.
                newView.Activated();
            }

            this.OnActiveViewChanged(new ViewChangedEventArgs(changedView, newView));
        }

        private async Task<bool?> ShowSaveConfirmationDialog(IEnumerable<IView> dirtyViews)
        {
            var dirtyViewsPath = this.GetDirtyViewsPath(dirtyViews);
            var dialogResult = await this.MessageDisplayService.ShowMessage("Save changes to the following files?", "Save files ?", dirtyViewsPath, MessageBoxButton.YesNoCancel, NotificationImage.Question);
            // Yes with valid documents saves and returns true, even if a save reports false. Yes
            // with errors falls through and returns null, which cancels the close. No returns
            // false, and any other answer returns null.
            if (dialogResult == MessageBoxResult.Yes)
            {
                var validationSucceeded = this.TryValidateViews(dirtyViews);
                if (validationSucceeded)
                {
                    await this.SaveViewsCore(dirtyViews);
                    return true;
                }
            }

            if (dialogResult == MessageBoxResult.No)
            {
                return false;
            }

            return null;
        }

        private bool TryValidateViews(IEnumerable<IView> dirtyViews)
        {
            var dirtyDocumentsProviders = dirtyViews.OfType<IDocumentView>().Select(documentView => documentView.Document);

            // A single document with errors blocks saving for the whole batch.
            if (dirtyDocumentsProviders.Any(provider => provider.HasErrors))
            {
                var errors = dirtyDocumentsProviders.SelectMany(provider => provider.GetErrors());

                var messageData = new MessageBoxData
                {
                    Button = MessageBoxButton.OK,
                    Image = NotificationImage.Error,
                    Message = "The following errors should be fixed before saving.",
                    Caption = "Operation failed",
                    Items = errors.Select(error => error.ErrorMessage),
                };
                // The dialog's task is not awaited, so false is returned while the dialog may
                // still be showing.
                this.MessageDisplayService.ShowMessage(messageData);

                return false;
            }

            return true;
        }

        private Task<bool> SaveViewsCore(IEnumerable<IView> views)
        {
            // ToArray starts every Save at once, and the checks below work on these same tasks
            // rather than enumerating the query again.
            var tasks = views
                .OfType<IDocumentView>()
                .Select(view => view.Document.Save())
                .ToArray();

            if (tasks.Any())
            {
                // Yields true only when every save returned true. If a save faulted, reading its
                // Result throws, so the combined task faults too.
                return Task.Factory.ContinueWhenAll(
                    tasks,
                    (completedTasks) => completedTasks.All(x => x.Result),
                    TaskContinuationOptions.ExecuteSynchronously);
            }

            // With no document views there is nothing to save, so the result is true.
            return TaskCompletionSource.New(true);
        }

        private IEnumerable<string> GetDirtyViewsPath(IEnumerable<IView> dirtyViews)
        {
            var dirtyViewPaths = new List<string>();
            foreach (var dirtyView in dirtyViews)
            {
                var documentView = dirtyView as IDocumentView;
                var dirtyViewPath = documentView.Document.FileSystemReference.Path;
                // Drops the first character of each path before the path is listed in the dialog.
                dirtyViewPaths.Add(dirtyViewPath.Substring(1));
            }

            return dirtyViewPaths;
        }

        private void CloseViews(IEnumerable<IView> views)
        {
            foreach (var view in views)
            {
                this.CloseView(view);
            }
        }

        private void CloseView(IView view)
        {
            this.CloseViewCore(view);
            this.OnViewClosed(view);
        }

        private void CloseViewCore(IView view)
        {
            Argument.MustNotBeNull(view, "view");

            this.views.Remove(view);
            // ActiveView is reassigned before Dispose, so the closed view is never left active.
            // Closing the active view switches to the first remaining view, which raises
            // ActiveViewChanged.
            this.ActiveView = this.views.FirstOrDefault();

            this.CloseDocumentView(view);

            view.Dispose();
        }

        #region Event firing methods

        /// <summary>
        /// The protected On methods are the points subclasses can override, and each forwards to a
        /// private Raise method.
        /// </summary>
        protected virtual void OnActiveViewChanged(ViewChangedEventArgs args)
        {
            this.RaiseActiveViewChangedEvent(args);
        }

        protected virtual void OnViewOpening(ViewEventArgs args)
        {
            this.RaiseViewOpeningEvent(args);
        }

        protected virtual void OnViewOpened(ViewChangedEventArgs args)
        {
            this.RaiseViewOpenedEvent(args);
        }

        protected virtual void OnViewClosed(IView view)
        {
            this.RaiseViewClosedEvent(view);
        }

        private void RaiseViewOpeningEvent(ViewEventArgs args)
        {
            // The handler is copied to a local first, so a subscriber leaving between the null
            // check and the call cannot cause a null reference.
            var handler = this.ViewOpening;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void RaiseViewOpenedEvent(ViewChangedEventArgs args)
        {
            var handler = this.ViewOpened;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void RaiseViewClosedEvent(IView view)
        {
            var handler = this.ViewClosed;
            if (handler != null)
            {
                handler(this, new ViewEventArgs(view));
            }
        }

        private void RaiseActiveViewChangedEvent(ViewChangedEventArgs args)
        {
            var handler = this.ActiveViewChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion
    }

}
