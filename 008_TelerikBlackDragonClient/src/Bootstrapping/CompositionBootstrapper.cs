/*
 * Sets up a MEF composition container in a fixed order. Run creates the aggregate catalog and lets
 * subclasses fill it. It then builds the container over that catalog plus any extra export
 * providers, and registers the bootstrapper's own objects into it. The logger is created lazily
 * through CreateLogger the first time Logger is read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.Bootstrapping;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Bootstrapping
{
	public abstract class CompositionBootstrapper : BootstrapperBase
	{
		private readonly Lazy<ILogger> logger;

		public AggregateCatalog AggregateCatalog { get; private set; }

		public CompositionContainer Container { get; private set; }

		protected ILogger Logger
		{
			get { return logger.Value; }
		}

		protected CompositionBootstrapper()
		{
			logger = new Lazy<ILogger>(CreateLogger);
		}

		/// <summary>
		/// The order matters: CreateContainer reads AggregateCatalog, and ConfigureContainer needs
		/// Container to be assigned first.
		/// </summary>
		public override void Run()
		{
			AggregateCatalog = CreateAggregateCatalog();
			ConfigureAggregateCatalog();

			Container = CreateContainer();
			ConfigureContainer();
		}

		protected virtual AggregateCatalog CreateAggregateCatalog()
		{
			return new AggregateCatalog();
		}

		protected virtual void ConfigureAggregateCatalog()
		{
		}

		protected CompositionContainer CreateContainer()
		{
			var exportProviders = this.GetExportProviders().ToArray();
			var container = this.CreateContainerCore(this.AggregateCatalog, exportProviders);
			return container;
		}

		protected virtual CompositionContainer CreateContainerCore(AggregateCatalog aggregateCatalog,
			ExportProvider[] exportProviders)
		{
			// The true argument makes the container thread-safe; exportProviders is empty by
			// default, so parts come only from the catalog.
			return new CompositionContainer(aggregateCatalog, true, exportProviders);
		}

		protected virtual IEnumerable<ExportProvider> GetExportProviders()
		{
			return Enumerable.Empty<ExportProvider>();
		}

		protected virtual void ConfigureContainer()
		{
			this.RegisterBootstrapperProvidedTypes();
		}

		protected virtual void RegisterBootstrapperProvidedTypes()
		{
			this.Container.ComposeExportedValue(this.Logger);
			this.Container.ComposeExportedValue(this.AggregateCatalog);
			// The container exports itself, so parts can import it as an ExportProvider or an
			// ICompositionService.
			this.Container.ComposeExportedValue<ExportProvider>(this.Container);
			this.Container.ComposeExportedValue<ICompositionService>(this.Container);

			// Gives the logger its own imports, now that its exports are registered.
			this.Container.SatisfyImportsOnce(this.Logger);

			this.RegisterServiceLocator();
		}

		protected virtual void RegisterServiceLocator()
		{
			this.Container.ComposeExportedValue(this.ServiceLocator);
			this.Container.ComposeExportedValue<IServiceProvider>(this.ServiceLocator);

			base.RegisterServiceLocator();
		}

		protected override IServiceLocator CreateServiceLocator()
		{
			// Wraps whatever Container holds when it is called, which is null before Run assigns
			// it.
			return new CompositionServiceLocator(this.Container);
		}

		protected virtual ILogger CreateLogger()
		{
			return new EmptyLogger();
		}
	}
}
