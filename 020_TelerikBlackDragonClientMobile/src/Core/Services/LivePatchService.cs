using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Mobile.Core.Services
{
    /// <summary>
    /// A single shared instance forwards each LivePatch call to whichever imported configurator
    /// supports the current interaction context.
    /// </summary>
    [Export(typeof(ILivePatchService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class LivePatchService : ILivePatchService, ILivePatchConfigurator
    {
        #region Fields

        private readonly IInteractionContext interactionContext;

        private readonly ObservableCollection<Lazy<ILivePatchConfigurator, IDictionary<string, object>>> livePatchImports;

        /// <summary>
        /// Null when no import matches the current context; every member then reports unsupported
        /// or does nothing.
        /// </summary>
        private ILivePatchConfigurator livePatchConfigurator;

        #endregion Fields

        #region ILivePatchService Members

        /// <summary>
        /// Gets a value indicating whether LivePatch is supported by this <see cref="ILivePatchService"/> instance.
        /// </summary>
        public bool IsLivePatchSupported
        {
            get { return this.livePatchConfigurator != null; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether LivePatch is mandatory for any live sync operation.
        /// </summary>
        public bool IsLivePatchMandatory { get; set; }

        /// <summary>
        /// Gets the LivePatchImports.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public ICollection<Lazy<ILivePatchConfigurator, IDictionary<string, object>>> LivePatchImports
        {
            get { return this.livePatchImports; }
        }

        #endregion ILivePatchService Members

        #region Construction

        /// <summary>
        /// Both events are subscribed before any imports arrive, so the first composition, later
        /// recomposition and every context change all pick the configurator again.
        /// </summary>
        [ImportingConstructor]
        public LivePatchService(IInteractionContext interactionContext)
        {
            this.interactionContext = interactionContext;
            // Changes in context conditions can make a different import applicable, so the
            // configurator is recalculated.
            this.interactionContext.ConditionChanged += this.OnUpdateConfigurator;
            this.livePatchImports = new ObservableCollection<Lazy<ILivePatchConfigurator, IDictionary<string, object>>>();
            // Recomposition replaces the contents of this collection, which raises this event.
            this.livePatchImports.CollectionChanged += this.OnUpdateConfigurator;
        }

        #endregion Construction

        #region ILivePatchConfigurator Members

        /// <summary>
        /// Determines whether the LivePatch functionality is enabled for the specified <see cref="IWelmelinProject"/> instance and
        /// the specified build configuration.
        /// </summary>
        /// <param name="project">The project to check whether a configuration file is valid.</param>
        /// <param name="configuration">The build configuration to check whether a configuration file is valid.</param>
        public async Task<bool> IsLivePatchEnabledAsync(IWelmelinProject project, string configuration)
        {
            // The short-circuit keeps the configurator from being dereferenced when it is null,
            // and the result is false in that case.
            return this.IsLivePatchSupported && await this.livePatchConfigurator.IsLivePatchEnabledAsync(project, configuration);
        }

        /// <summary>
        /// Prepares an LivePatch enabled configuration file.
        /// </summary>
        /// <param name="project">The project requesting LivePatch file preparation.</param>
        /// <param name="configuration">The configuration to prepare LivePatch file for.</param>
        public async Task EnableLivePatchAsync(IWelmelinProject project, string configuration)
        {
            // Does nothing when unsupported, so callers cannot tell whether a configuration file
            // was actually prepared.
            if (this.IsLivePatchSupported)
            {
                await this.livePatchConfigurator.EnableLivePatchAsync(project, configuration);
            }
        }

        /// <summary>
        /// Prepares an LivePatch disabled configuration file.
        /// </summary>
        /// <param name="project">The project requesting LivePatch file preparation.</param>
        /// <param name="configuration">The configuration to prepare LivePatch file for.</param>
        public async Task DisableLivePatchAsync(IWelmelinProject project, string configuration)
        {
            if (this.IsLivePatchSupported)
            {
                await this.livePatchConfigurator.DisableLivePatchAsync(project, configuration);
            }
        }

        #endregion ILivePatchConfigurator Members

        #region Event Handling

        /// <summary>
        /// Picks the first import whose metadata the context supports; when several match, import
        /// order decides. The Lazy value is only created for that match.
        /// </summary>
        private void OnUpdateConfigurator(object sender, EventArgs eventArgs)
        {
            this.livePatchConfigurator = this.livePatchImports
                .Where(livePatchImport => this.interactionContext.IsSupported(livePatchImport.Metadata))
                .Select(livePatchImport => livePatchImport.Value)
                .FirstOrDefault();
        }

        #endregion Event Handling
    }
}
