using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Composite undo service.
    /// Contains one or more undo services and manages them.
    /// Group undo and redo operations for single document.
    /// Every redo/undo operation respects current active document and affects only its undo/redo services.
    /// </summary>
    public sealed class CompositeUndoService : UndoServiceBase
    {
        private readonly List<IUndoService> undoServices;
        private readonly Stack<CompositeUndoTransaction> openedTransactions;

        private readonly IDictionary<IDocument, Stack<IList<int>>> servicesToUndoByDocument;
        private readonly IDictionary<IDocument, Stack<IList<int>>> servicesToRedoByDocument;

        private readonly IDictionary<IUndoService, IDocument> documentByService;
        private readonly IDictionary<int, IUndoService> servicesByHashCode;

        private IViewService viewService;

        private IList<int> compositeChangeServices;
        private bool inCompositeTransaction;
        private bool isInRedoSession;

        /// <summary>
        /// Creates new composite undo service that depends on the <paramref name="viewService" />.
        /// </summary>
        /// <param name="viewService">The view service.</param>
        public CompositeUndoService(IViewService viewService)
        {
            this.viewService = viewService;

            this.undoServices = new List<IUndoService>();
            this.openedTransactions = new Stack<CompositeUndoTransaction>();

            this.documentByService = new Dictionary<IUndoService, IDocument>();
            this.servicesByHashCode = new Dictionary<int, IUndoService>();
            this.compositeChangeServices = new List<int>();

            this.servicesToUndoByDocument = new Dictionary<IDocument, Stack<IList<int>>>();
            this.servicesToRedoByDocument = new Dictionary<IDocument, Stack<IList<int>>>();
        }

        /// <summary>
        /// Gets value indicating whether this instance can undo.
        /// </summary>
        /// <value><c>true</c> if this instance can undo; otherwise, <c>false</c>.</value>
        public override bool CanUndo => this.undoServices.Any(s => s.CanUndo);

        /// <summary>
        /// Gets value indicating whether this instance can redo.
        /// </summary>
        /// <value><c>true</c> if this instance can redo; otherwise, <c>false</c>.</value>
        public override bool CanRedo => this.undoServices.Any(s => s.CanRedo);

        /// <summary>
        /// Gets value indicating whether these instance has unsaved changes.
        /// </summary>
        public override bool IsDirty => this.undoServices.Any(s => s.IsDirty);

        private IDocument ActiveDocument
        {
            get
            {
                IDocument document;
                this.viewService.TryGetActiveDocument(out document);
                return document;
            }
        }

        /// <summary>
        /// Registers undo service.
        /// </summary>
        /// <param name="undoService">The undo service.</param>
        /// <param name="document">The document.</param>
        public void RegisterUndoService(IUndoService undoService, IDocument document)
        {
            this.undoServices.Add(undoService);
            this.documentByService.Add(undoService, document);
            // Groups store services by hash code, so two registered services with equal hash codes
            // make Add throw here.
            this.servicesByHashCode.Add(undoService.GetHashCode(), undoService);

            this.SubscribeForUndoServiceEvents(undoService);
            // A service registered while a transaction is open gets its own inner transaction, so
            // its changes join the composite step.
            this.TryAddServiceToLastOpenedTransaction(undoService);
        }

        /// <summary>
        /// Unregisters undo service.
        /// </summary>
        /// <param name="undoService">The undo service.</param>
        /// <param name="document">The document.</param>
        public void UnregisterUndoService(IUndoService undoService, IDocument document)
        {
            this.undoServices.Remove(undoService);
            this.documentByService.Remove(undoService);
            this.servicesByHashCode.Remove(undoService.GetHashCode());
            // Both stacks of the document are dropped. Groups that other documents share with it
            // stay on their stacks, and its hash codes stop resolving after the removal above.
            this.servicesToUndoByDocument.Remove(document);
            this.servicesToRedoByDocument.Remove(document);

            this.UnsubscribeFromUndoServiceEvents(undoService);
            this.TryRemoveServiceFromLastOpenedTransaction(undoService);
        }

        /// <summary>
        /// Undo last change for currently active document.
        /// If change is composite this method removes it from one document stack and pushes it to the other.
        /// </summary>
        public override void Undo()
        {
            if (this.ActiveDocument == null)
            {
                return;
            }

            // Undo peeks the active document's top group and pushes that same list onto the redo
            // stack of every document holding one of its services, before any service is undone.
            // This order keeps the group for redo, because ForEachService pops it from the undo
            // stacks right after.
            if (this.servicesToUndoByDocument.ContainsKey(this.ActiveDocument))
            {
                if (this.servicesToUndoByDocument[this.ActiveDocument].Any())
                {
                    IList<int> undoHashCodes = this.servicesToUndoByDocument[this.ActiveDocument].Peek();
                    if (!this.IsOnTopOfEveryStack(undoHashCodes, this.servicesToUndoByDocument))
                    {
                        return;
                    }

                    this.AddToServicesCollection(undoHashCodes, this.servicesToRedoByDocument);
                }
            }

            // Each service's Undo raises UndoStackChanged with actions other than Add, so nothing
            // is pushed back onto the undo stacks while this runs.
            this.ForEachService(service => service.Undo(), this.servicesToUndoByDocument);
        }

        /// <summary>
        /// Redo last change for currently active documment.
        /// If change is composite this method removes it from one document stack and pushes it to the other.
        /// </summary>
        public override void Redo()
        {
            if (this.ActiveDocument == null)
            {
                return;
            }

            if (this.servicesToRedoByDocument.ContainsKey(this.ActiveDocument))
            {
                if (this.servicesToRedoByDocument[this.ActiveDocument].Any())
                {
                    IList<int> redoHashCodes = this.servicesToRedoByDocument[this.ActiveDocument].Peek();
                    if (!this.IsOnTopOfEveryStack(redoHashCodes, this.servicesToRedoByDocument))
                    {
                        return;
                    }

                    this.AddToServicesCollection(redoHashCodes, this.servicesToUndoByDocument);
                }
            }

            // While this flag is set, the Add events raised by each service's Redo push no new
            // group and leave the redo stacks as they are. The groups were already moved to the
            // undo stacks above, so this prevents a second copy.
            this.isInRedoSession = true;
            this.ForEachService(service => service.Redo(), this.servicesToRedoByDocument);
            this.isInRedoSession = false;
        }

        /// <summary>
        /// Cleans all units in all services.
        /// </summary>
        public override void Clean()
        {
            this.undoServices.ForEach(s => s.Clean());
        }

        /// <summary>
        /// Clears all services's undo and redo stacks
        /// </summary>
        public override void ClearStacks()
        {
            this.undoServices.ForEach(s => s.ClearStacks());
            this.servicesToUndoByDocument.Clear();
            this.servicesToRedoByDocument.Clear();
            this.OnUndoStackChanged(UndoStackChangedAction.StackCleared);
            this.OnRedoStackChanged(UndoStackChangedAction.StackCleared);
        }

        /// <summary>
        /// Immediately add any undo unit, cannot be used with composite undo service
        /// </summary>
        public override void Add(IUndoUnit unit)
        {
            throw new InvalidOperationException("Cannot add unit to composite undo service. Add it to respective registerted undo service");
        }

        /// <summary>
        /// Creates transaction that can group multiple undo and redo operations into single units.
        /// </summary>
        /// <returns>The new undo transaction.</returns>
        public override IUndoTransaction CreateUndoTransaction()
        {
            CompositeUndoTransaction transaction = new CompositeUndoTransaction(this);
            // This flag is single and not counted. Only closing the outermost transaction clears it.
            this.inCompositeTransaction = true;
            this.openedTransactions.Push(transaction);

            return transaction;
        }

        /// <summary>
        /// Executes <paramref name="action" /> for each service for the active document.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="servicesByDocumentAction">The source action related to the document.</param>
        private void ForEachService(Action<IUndoService> action, IDictionary<IDocument, Stack<IList<int>>> servicesByDocumentAction)
        {
            // With no entry or an empty stack for the active document, this does nothing, even if
            // other documents have changes.
            if (servicesByDocumentAction.ContainsKey(this.ActiveDocument))
            {
                if (servicesByDocumentAction[this.ActiveDocument].Any())
                {
                    // Only the top group of the active document is applied, but it can hold
                    // services of other documents. Their changes are undone or redone in the same
                    // step.
                    IList<int> undoServices = servicesByDocumentAction[this.ActiveDocument].Peek();
                    IUndoService service;

                    foreach (int hashCode in undoServices)
                    {
                        if (this.servicesByHashCode.TryGetValue(hashCode, out service))
                        {
                            action.Invoke(service);
                        }
                    }

                    // The stacks are popped only after every action has run. If an action throws,
                    // the group stays on all stacks.
                    this.RemoveFromServicesCollection(undoServices, servicesByDocumentAction);
                }
            }
        }

        private void RemoveFromServicesCollection(IList<int> services, IDictionary<IDocument, Stack<IList<int>>> servicesByDocumentAction)
        {
            IUndoService undoService;
            IDocument document;

            // Each document stack receives the group once per service of that document, and this
            // loop pops once per service. Pushes and pops stay matched only while the same
            // services are still registered, since hash codes that no longer resolve are skipped
            // in both loops.
            foreach (int hashCode in services)
            {
                if (this.servicesByHashCode.TryGetValue(hashCode, out undoService))
                {
                    document = this.documentByService[undoService];
                    servicesByDocumentAction[document].Pop();
                }
            }
        }

        private void AddToServicesCollection(IList<int> undoServices, IDictionary<IDocument, Stack<IList<int>>> servicesByDocument)
        {
            IUndoService service;
            IDocument document;

            foreach (var hashCode in undoServices)
            {
                if (this.servicesByHashCode.TryGetValue(hashCode, out service))
                {
                    document = this.documentByService[service];
                    this.EnsureServicesCollectionExistance(servicesByDocument, document);

                    // The same list instance is pushed, not a copy. All documents in a composite
                    // step share it, so the group moves between undo and redo stacks as a single
                    // unit.
                    servicesByDocument[document].Push(undoServices);
                }
            }
        }

        private bool IsOnTopOfEveryStack(IList<int> services, IDictionary<IDocument, Stack<IList<int>>> servicesByDocumentAction)
        {
            IUndoService undoService;
            Stack<IList<int>> stack;

            foreach (int hashCode in services)
            {
                if (this.servicesByHashCode.TryGetValue(hashCode, out undoService)
                    && (!servicesByDocumentAction.TryGetValue(this.documentByService[undoService], out stack) || !stack.Any() || stack.Peek() != services))
                {
                    return false;
                }
            }

            return true;
        }

        private void TryAddServiceToLastOpenedTransaction(IUndoService undoService)
        {
            if (this.openedTransactions.Count > 0)
            {
                this.openedTransactions.Peek().AddUndoService(undoService);
            }
        }

        private void TryRemoveServiceFromLastOpenedTransaction(IUndoService undoService)
        {
            if (this.openedTransactions.Count > 0)
            {
                this.openedTransactions.Peek().RemoveUndoService(undoService);
            }
        }

        private void OnTransactionClosed(CompositeUndoTransaction transaction)
        {
            this.openedTransactions.Pop();
            if (this.openedTransactions.Count > 0)
            {
                return;
            }

            // All services that added units during the transaction are pushed as one group onto
            // each of their documents' undo stacks. A service that added several units appears
            // that many times, and its document's stack gets the group once per entry. An empty
            // list pushes nothing.
            this.AddToServicesCollection(this.compositeChangeServices, this.servicesToUndoByDocument);
            // A new list is created instead of calling Clear, because the old list now lives on
            // the undo stacks.
            this.compositeChangeServices = new List<int>();
            this.inCompositeTransaction = false;
        }

        private void SubscribeForUndoServiceEvents(IUndoService undoService)
        {
            undoService.UndoStackChanged += this.OnServiceUndoStackChanged;
            undoService.RedoStackChanged += this.OnServiceRedoStackChanged;
        }

        private void UnsubscribeFromUndoServiceEvents(IUndoService undoService)
        {
            undoService.UndoStackChanged -= this.OnServiceUndoStackChanged;
            undoService.RedoStackChanged -= this.OnServiceRedoStackChanged;
        }

        private void EnsureServicesCollectionExistance(IDictionary<IDocument, Stack<IList<int>>> servicesByService, IDocument document)
        {
            if (!servicesByService.ContainsKey(document))
            {
                servicesByService[document] = new Stack<IList<int>>();
            }
        }

        private void OnServiceUndoStackChanged(object sender, UndoStackChangedEventArgs e)
        {
            if (e.Action == UndoStackChangedAction.UnitAdded)
            {
                // The cast to the concrete UndoService means events from other IUndoService
                // implementations throw an InvalidCastException here.
                var service = (UndoService)sender;
                IDocument document = this.documentByService[service];
                this.EnsureServicesCollectionExistance(this.servicesToUndoByDocument, document);
                this.ProcessUndoService(service.GetHashCode(), document);

                // Any new undo change must clear the redo stack.
                if (!this.isInRedoSession && this.servicesToRedoByDocument.ContainsKey(document))
                {
                    this.servicesToRedoByDocument[document].Clear();
                }
            }

            // StackCleared from single services is not forwarded, because ClearStacks raises one
            // such notification itself after clearing them all.
            if (e.Action != UndoStackChangedAction.StackCleared)
            {
                this.OnUndoStackChanged(e);
            }
        }

        private void ProcessUndoService(int undoServiceHashCode, IDocument document)
        {
            // Inside a transaction the hash code is only collected, so that later changes can join
            // the step and the redo stack is still cleared at once.
            if (this.inCompositeTransaction)
            {
                this.compositeChangeServices.Add(undoServiceHashCode);
                return;
            }

            // Composite change are clumped and added together in OnTransactionClosed method.
            if (!this.isInRedoSession)
            {
                // A change made outside a transaction becomes a group of its own with a single
                // service.
                this.servicesToUndoByDocument[document].Push(new[] { undoServiceHashCode });
            }
        }

        private void OnServiceRedoStackChanged(object sender, UndoStackChangedEventArgs e)
        {
            if (e.Action != UndoStackChangedAction.StackCleared)
            {
                //// Undo services are responsible for noticing redo stack changes.
                //// No processing of undo services is required here.
                this.OnRedoStackChanged(e);
            }
        }

        /// <summary>
        /// Composite undo transaction acting as template for undo unit groupping and representing grouped undo units.
        /// </summary>
        private class CompositeUndoTransaction : UndoTransactionBase
        {
            private readonly IDictionary<IUndoService, IUndoTransaction> transactionsByService;
            private readonly CompositeUndoService compositeUndoService;

            public CompositeUndoTransaction(CompositeUndoService compositeUndoService)
            {
                this.compositeUndoService = compositeUndoService;
                // Every service registered when the transaction starts gets its own inner
                // transaction, and commit, cancel and dispose go to all of them.
                this.transactionsByService = this.compositeUndoService.undoServices.ToDictionary(s => s, s => s.CreateUndoTransaction());
            }

            /// <summary>
            /// Adds <paramref name="undoService" /> last opened undo transaciton
            /// </summary>
            /// <param name="undoService">The undo service.</param>
            public void AddUndoService(IUndoService undoService)
            {
                this.VerifyOpened();
                // A service that is already present makes Add throw, so each service may join only
                // once.
                this.transactionsByService.Add(undoService, undoService.CreateUndoTransaction());
            }

            /// <summary>
            /// Removes <paramref name="undoService" /> last opened undo transaciton
            /// </summary>
            /// <param name="undoService">The undo service.</param>
            public void RemoveUndoService(IUndoService undoService)
            {
                this.VerifyOpened();
                IUndoTransaction transaction;
                if (this.transactionsByService.TryGetValue(undoService, out transaction))
                {
                    // The inner transaction is cancelled before it is removed, so the leaving
                    // service does not keep a transaction open.
                    transaction.Cancel();
                    this.transactionsByService.Remove(undoService);
                }
            }

            /// <summary>
            /// Closes the transaction.
            /// </summary>
            protected override void Close()
            {
                base.Close();
                // The base close runs first, then the owner pops this transaction and groups the
                // collected changes. The owner pops its top transaction, so transactions must
                // close in reverse order of creation.
                this.compositeUndoService.OnTransactionClosed(this);
            }

            /// <summary>
            /// Commits the transaction, storing current values of all unit.
            /// </summary>
            protected override void CommitCore()
            {
                this.ForEachTransaction(t => t.Commit());
            }

            /// <summary>
            /// Cancels the transaction, discarding all changes.
            /// </summary>
            protected override void CancelCore()
            {
                this.ForEachTransaction(t => t.Cancel());
            }

            /// <summary>
            /// Disposes transaction.
            /// </summary>
            /// <param name="disposing">
            /// True if current call is dispose, false if it is a finalize.
            /// </param>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.ForEachTransaction(t => t.Dispose());
                }

                base.Dispose(disposing);
            }

            private void ForEachTransaction(Action<IUndoTransaction> action)
            {
                foreach (IUndoTransaction transaction in this.transactionsByService.Values)
                {
                    action.Invoke(transaction);
                }
            }
        }
    }
}
