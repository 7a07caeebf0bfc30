/*
 * Blocks text edits to open documents while a debug session runs and the active project is an
 * IWelmelinProject, warning the user instead. Debugger run and design mode events switch a shared
 * running flag on and off. They also attach or detach a Changing handler on each open document's
 * text buffer, and document open and close events keep that set current during the session. Each
 * buffer is reached from its DTE document through the window frame's text view and the editor
 * adapters service.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using EnvDTE;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Editor;
    using Microsoft.VisualStudio.ComponentModelHost;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Text;
    using Microsoft.VisualStudio.TextManager.Interop;
    using Microsoft.VisualStudio.Shell.Interop;
    using Client.Core;
    using Client.Mobile;
    using Client.Services;
    using Client.DebuggerEngine.Properties;

    internal partial class DebugDocumentController : IController, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The DTE event objects are kept in fields because the handlers attached through them stay
        /// subscribed only while these objects stay alive.
        /// </summary>
        private DebuggerEvents debuggerEvents;
        private DocumentEvents documentEvents;

        /// <summary>
        /// Set only by OnEnterRunMode when an IWelmelinProject is active and cleared by
        /// OnEnterDesignMode; every document handler checks it.
        /// </summary>
        private bool isDebuggerRunning;

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        [Import]
        public IMessageDisplayService MessageService { get; set; }

        [Import]
        public ISolutionExplorerSelectionService SolutionService { get; set; }

        /// <summary>
        /// Follows the debugger's run and design modes and the documents opened and closed meanwhile.
        /// </summary>
        public void OnImportsSatisfied()
        {
            Events events = ((_DTE)this.SelnoRex.DTE).Events;
            this.debuggerEvents = events.DebuggerEvents;
            this.debuggerEvents.OnEnterRunMode += this.OnEnterRunMode;
            this.debuggerEvents.OnEnterDesignMode += this.OnEnterDesignMode;
            // Passing null subscribes to the events of all documents rather than of a single one.
            this.documentEvents = events.get_DocumentEvents(null);
            this.documentEvents.DocumentOpened += this.OnDocumentOpened;
            this.documentEvents.DocumentClosing += this.OnDocumentClosing;
        }

        private void AttachDocumentEvents()
        {
            IEnumerable<Document> documents = ((_DTE)this.SelnoRex.DTE).Documents.OfType<Document>();
            documents.ForEach(this.AttachDocumentEvents);
        }

        private void AttachDocumentEvents(Document document)
        {
            ITextBuffer textBuffer;
            if (this.TryGetTextBuffer(document, out textBuffer))
            {
                textBuffer.Changing += this.OnDocumentChanging;
            }
        }

        private void DetachDocumentEvents()
        {
            IEnumerable<Document> documents = ((_DTE)this.SelnoRex.DTE).Documents.OfType<Document>();
            documents.ForEach(this.DetachDocumentEvents);
        }

        private void DetachDocumentEvents(Document document)
        {
            ITextBuffer textBuffer;
            if (this.TryGetTextBuffer(document, out textBuffer))
            {
                textBuffer.Changing -= this.OnDocumentChanging;
            }
        }

        /// <summary>
        /// Succeeds only when the document is open in a window whose text view returns its buffer.
        /// The legacy buffer is then turned into an editor ITextBuffer through the adapters
        /// factory. Any failure along the way yields false and a null buffer, so callers skip that
        /// document.
        /// </summary>
        private bool TryGetTextBuffer(Document document, out ITextBuffer textBuffer)
        {
            IVsTextView textView;
            uint itemId;
            IVsUIHierarchy uiHierarchy;
            IVsWindowFrame windowFrame;

            if (VsShellUtilities.IsDocumentOpen(this.SelnoRex, document.FullName, Guid.Empty, out uiHierarchy, out itemId, out windowFrame))
            {
                textView = VsShellUtilities.GetTextView(windowFrame);
                IVsTextLines vstextBuffer;

                if (textView != null && textView.GetBuffer(out vstextBuffer) == VSConstants.S_OK)
                {
                    IVsTextBuffer vsBuffer = vstextBuffer;

                    if (vsBuffer != null)
                    {
                        var componentModel = (IComponentModel)this.SelnoRex.GetService(typeof(SComponentModel));
                        var factory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
                        textBuffer = factory.GetDataBuffer(vsBuffer);
                        return true;
                    }
                }
            }

            textBuffer = null;
            return false;
        }
        private void OnEnterRunMode(dbgEventReason reason)
        {
            var hasProject = SolutionService.ActiveProject<IWelmelinProject>() != null;
            // The flag keeps a second run-mode event, such as resuming after a break, from
            // attaching the handler twice.
            if (hasProject && !this.isDebuggerRunning)
            {
                this.isDebuggerRunning = true;
                this.AttachDocumentEvents();
            }
        }

        private void OnEnterDesignMode(dbgEventReason reason)
        {
            // Handlers are detached only if OnEnterRunMode attached them, which the flag records.
            if (this.isDebuggerRunning)
            {
                this.isDebuggerRunning = false;
                this.DetachDocumentEvents();
            }
        }

        private void OnDocumentOpened(Document document)
        {
            if (this.isDebuggerRunning)
            {
                this.AttachDocumentEvents(document);
            }
        }

        /// <summary>
        /// Detaching happens while the document is closing, when its window frame can still be
        /// found by TryGetTextBuffer.
        /// </summary>
        private void OnDocumentClosing(Document document)
        {
            if (this.isDebuggerRunning)
            {
                this.DetachDocumentEvents(document);
            }
        }

        private void OnDocumentChanging(object sender, TextContentChangingEventArgs eventArgs)
        {
            if (this.isDebuggerRunning)
            {
                // Cancelling the change leaves the buffer as it was; the warning then tells the
                // user why the edit did not happen.
                eventArgs.Cancel();
                MessageService.ShowMessage(Resources.DebugEditMessage, Resources.DebugEditCaption, MessageBoxButton.OK, NotificationImage.Warning);
            }
        }
    }
}
