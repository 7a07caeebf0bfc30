/*
 * Keeps one composite undo service in step with the open document views. After MEF imports are
 * satisfied, it builds the composite from the view service and subscribes to the view opened and
 * closed events. It registers the undo service of each opened view's document and unregisters it
 * when that view closes. Views that are not document views, or whose document provides no undo
 * service, are ignored.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Documents;

namespace Telerik.BlackDragon.Client.Services.Implementation
{
    [Export(typeof(IDocumentUndoService))]
    internal class DocumentCollectionUndoServiceProvider : IDocumentUndoService, IUndoServiceProvider, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Null until OnImportsSatisfied runs, so UndoService returns null before composition
        /// completes.
        /// </summary>
        private CompositeUndoService undoService;

        [Import]
        public IViewService ViewService { get; set; }

        public IUndoService UndoService
        {
            get { return this.undoService; }
        }

        public void OnImportsSatisfied()
        {
            // The composite must exist before the handlers are attached, because each handler
            // calls into it.
            this.undoService = new CompositeUndoService(this.ViewService);

            this.ViewService.ViewOpened += this.OnViewOpened;
            this.ViewService.ViewClosed += this.OnViewClosed;
        }

        private void OnViewOpened(object sender, ViewChangedEventArgs e)
        {
            this.TryRegisterUndoService(e.NewView);
        }

        private void OnViewClosed(object sender, ViewEventArgs e)
        {
            this.TryUnregisterUndoService(e.View);
        }

        private void TryRegisterUndoService(IView item)
        {
            var documentView = item as IDocumentView;

            if (documentView != null)
            {
                var undoServiceProvider = documentView.Document as IUndoServiceProvider;

                if (undoServiceProvider != null)
                {
                    undoService.RegisterUndoService(undoServiceProvider.UndoService, documentView.Document);
                }
            }
        }

        private void TryUnregisterUndoService(IView item)
        {
            var documentView = item as IDocumentView;

            if (documentView != null)
            {
                var undoServiceProvider = documentView.Document as IUndoServiceProvider;

                if (undoServiceProvider != null)
                {
                    undoService.UnregisterUndoService(undoServiceProvider.UndoService, documentView.Document);
                }
            }
        }
    }
}
