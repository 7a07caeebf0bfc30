/*
 * Builds and edits a tree of project property pages. Page views arrive as lazy MEF imports with
 * metadata. Initialize keeps the pages the InteractionContext supports, wraps each in an item
 * node, orders them, and attaches each under its parent when that parent was also kept, otherwise
 * at the root. The tree is rebuilt whenever the context's condition changes. Save opens a batch on
 * the project's save handler, walks the tree parent-first calling each page's
 * SaveProjectProperties, then awaits the handler. Persist and Restore write and read the selected
 * root page's identifier, followed by that page's own state.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.ComponentModel;
    using Telerik.BlackDragon.Client.Documents;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Properties;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Services;
    using Telerik.BlackDragon.Common.Data;

    /// <summary>
    /// A view model for editing project properties.
    /// </summary>
    /// <typeparam name="TPropertyPage">The type of views used to edit project properties.</typeparam>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class ProjectPropertiesViewModel<TPropertyPage> : PropertyPageViewModelBase<ProjectPropertiesItemNode<TPropertyPage>>, IProjectPropertiesViewModel, IPersistableViewState
        where TPropertyPage : IPropertyPageView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectPropertiesViewModel{TPropertyPage}"/> class.
        /// </summary>
        public ProjectPropertiesViewModel() 
            : base()
        {
            // Gives the property a collection before MEF fills it, so PageImports is never null.
            this.PageImports = new List<Lazy<TPropertyPage, IDictionary<string, object>>>();
        }

        /// <summary>
        /// Gets page imports.
        /// </summary>
        [ImportMany]
        public ICollection<Lazy<TPropertyPage, IDictionary<string, object>>> PageImports
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the interaction context.
        /// </summary>
        [Import]
        public IInteractionContext InteractionContext
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the project properties save handler factory.
        /// </summary>
        [Import]
        public IProjectPropertiesSaveHandlerFactory ProjectPropertiesSaveHandlerFactory
        {
            get;
            set;
        }

        /// <inheritdoc/>
        public override bool HasErrors
        {
            get
            {
                // Checks only the root items in ProtectedItems. A child page's errors count only
                // if its parent's view model reports them.
                return this.ProtectedItems.Any(itemNode => itemNode.ViewModel.HasErrors);
            }
        }

        /// <inheritdoc/>
        public void Initialize()
        {
            // Cleared first so that a rebuild after ConditionChanged replaces the tree rather than
            // adding to it.
            this.ProtectedItems.Clear();

            // CreateItemNodes is lazy. ToDictionary enumerates it once, so each node is created,
            // and its handler attached, once per Initialize.
            IEnumerable<ProjectPropertiesItemNode<TPropertyPage>> pageItemNodes = this.CreateItemNodes();

            // ToDictionary throws if two supported pages share an identifier.
            var pageItemNodeByIdentifier = pageItemNodes.ToDictionary(itemNode => itemNode.Identifier, itemNode => itemNode);

            // Children are added to their parents in this order, so it sets the order among
            // siblings as well as among the root items.
            IEnumerable<ProjectPropertiesItemNode<TPropertyPage>> orderedPageItemNodes = Orderer.Order(pageItemNodeByIdentifier.Values);

            foreach (ProjectPropertiesItemNode<TPropertyPage> itemNode in orderedPageItemNodes)
            {
                string parentIdentifier = itemNode.ParentIdentifier;
                // For example, page B with parent A becomes A's child if A was kept. If A was
                // filtered out, or has no entry, B is placed at the root.
                if (!string.IsNullOrEmpty(parentIdentifier))
                {
                    ProjectPropertiesItemNode<TPropertyPage> parentItemNode;
                    if (pageItemNodeByIdentifier.TryGetValue(parentIdentifier, out parentItemNode))
                    {
                        parentItemNode.AddChild(itemNode);

                        continue;
                    }
                }

                this.ProtectedItems.Add(itemNode);
            }

            // Null when no page applies.
            this.SelectedItem = this.ProtectedItems.FirstOrDefault();
        }

        /// <inheritdoc/>
        public virtual void Persist(IViewState viewState)
        {
            // An empty string is still written so Restore always finds an entry to read, and it
            // reads empty as "nothing selected".
            if (this.SelectedItem == null)
            {
                viewState.Add(string.Empty);
                return;
            }

            viewState.Add(this.SelectedItem.Identifier);

            // The page's own state is written after the identifier, and Restore reads it back in
            // the same order.
            var persistableViewState = this.SelectedItem.ViewModel as IPersistableViewState;
            if (persistableViewState != null)
            {
                persistableViewState.Persist(viewState);
            }
        }

        /// <inheritdoc/>
        public virtual void Restore(IViewState viewState)
        {
            // Only root items are searched. An identifier that matches no root item leaves the
            // selection as it is, and any page state written after it is not read.
            string selectedItemIdentifier = viewState.Get<string>();
            if (!string.IsNullOrEmpty(selectedItemIdentifier))
            {
                ProjectPropertiesItemNode<TPropertyPage> selectedItemNode = this.ProtectedItems.FirstOrDefault(item => item.Identifier == selectedItemIdentifier);
                if (selectedItemNode != null)
                {
                    this.SelectedItem = selectedItemNode;

                    var persistableViewState = this.SelectedItem.ViewModel as IPersistableViewState;
                    if (persistableViewState != null)
                    {
                        persistableViewState.Restore(viewState);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public async Task Save()
        {
            ISaveHandler saveHandler = this.ProjectPropertiesSaveHandlerFactory.GetSaveHandler(this.ProjectContext);
            // Every page's SaveProjectProperties call runs between BeginBatchSaveOperation and
            // SaveAsync on the same handler.
            saveHandler.BeginBatchSaveOperation();

            SaveProjectProperties(this.ProtectedItems);

            await saveHandler.SaveAsync();
        }

        /// <inheritdoc/>
        public override IEnumerable GetErrors(string propertyName)
        {
            // propertyName is ignored, and the result is the errors of every root page taken
            // together.
            return this.ProtectedItems.SelectMany(itemNode => itemNode.ViewModel.GetErrors());
        }

        /// <inheritdoc/>
        public override void OnImportsSatisfied()
        {
            // The base setup runs first, then this subscription is added.
            base.OnImportsSatisfied();

            // Each ConditionChanged runs Initialize again, so the set of pages follows the
            // interaction context.
            IDisposable inactiveViewChangedObserver = Observable.FromEventPattern<EventHandler, EventArgs>(
                eventHandler => this.InteractionContext.ConditionChanged += eventHandler, eventHandler => this.InteractionContext.ConditionChanged -= eventHandler)
                .Subscribe((eventPattern) => this.Initialize());

            this.AddEventSubscription(inactiveViewChangedObserver);
        }

        /// <inheritdoc/>
        protected override void LoadProjectProperties()
        {
            base.LoadProjectProperties();

            // Migrating turns on the busy indication with the MigratingProject text. Migrated and
            // MigrationFailed both clear it, so it ends whether migration succeeds or fails.
            IDisposable projectMigratingObserver = Observable.FromEventPattern(
                eventHandler => this.ProjectContext.Project.Migrating += eventHandler, eventHandler => this.ProjectContext.Project.Migrating -= eventHandler)
                .Subscribe((eventPattern) => this.SetBusyIndication(Resources.MigratingProject));

            IDisposable projectMigratedObserver = Observable.FromEventPattern<EventArgs<MigrationResult>>(
                eventHandler => this.ProjectContext.Project.Migrated += eventHandler, eventHandler => this.ProjectContext.Project.Migrated -= eventHandler)
                .Subscribe((eventPattern) => this.ClearBusyIndication());

            IDisposable projectMigrationFailedObserver = Observable.FromEventPattern(
                eventHandler => this.ProjectContext.Project.MigrationFailed += eventHandler, eventHandler => this.ProjectContext.Project.MigrationFailed -= eventHandler)
                .Subscribe((eventPattern) => this.ClearBusyIndication());

            this.AddEventSubscription(projectMigratingObserver);
            this.AddEventSubscription(projectMigratedObserver);
            this.AddEventSubscription(projectMigrationFailedObserver);
        }

        /// <summary>
        /// Depth-first: each page saves before its children, and siblings save in tree order.
        /// </summary>
        private static void SaveProjectProperties(IEnumerable<ProjectPropertiesItemNode<TPropertyPage>> itemNodes)
        {
            foreach (ProjectPropertiesItemNode<TPropertyPage> itemNode in itemNodes)
            {
                itemNode.ViewModel.SaveProjectProperties();

                SaveProjectProperties(itemNode.Children);
            }
        }

        private IEnumerable<ProjectPropertiesItemNode<TPropertyPage>> CreateItemNodes()
        {
            // IsSupported filters on the raw metadata dictionary. Only the kept imports are
            // converted to the IHierarchical metadata view.
            return this.PageImports.Where(pageImport => this.InteractionContext.IsSupported(pageImport.Metadata))
                        .Select(pageImport => pageImport.ToMetadataView<TPropertyPage, IHierarchical>())
                        .Select(pageImport => this.CreateItemNode(pageImport));
        }

        private ProjectPropertiesItemNode<TPropertyPage> CreateItemNode(Lazy<TPropertyPage, IHierarchical> pageImport)
        {
            var itemNode = new ProjectPropertiesItemNode<TPropertyPage>(pageImport);
            // Any page's change is raised again as this view model's own ProjectPropertyChanged.
            itemNode.ViewModel.ProjectPropertyChanged += this.OnProjectPropertyChanged;

            var propertiesViewModel = itemNode.ViewModel as IProjectPropertiesViewModel;
            if (propertiesViewModel != null)
            {
                // A page whose view model is itself a project properties view model builds its own
                // page tree as soon as it is created.
                propertiesViewModel.Initialize();
            }

            return itemNode;
        }

        private void OnProjectPropertyChanged(object sender, EventArgs args)
        {
            this.RaiseProjectPropertyChanged();
        }
    }
}
