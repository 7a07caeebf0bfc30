/*
 * Base class for MSBuild tasks whose [Import] properties are filled by MEF. Execute first composes
 * the task through the ICompositionService taken from the global ServiceLocator, and runs the
 * subclass's ExecuteCore only if that succeeds. Logging goes through an adapter over the task's
 * MSBuild log helper, which is created on first use.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Build.Tasks
{
    /// <summary>
    /// Represents Task that can be composed from individual parts.
    /// </summary>
    public abstract class ComposableTask : Microsoft.Build.Utilities.Task
    {
        private readonly Lazy<ILogger> loggerLazy;

        public ComposableTask()
        {
            // Lazy defers the virtual CreateLogger until the first Logger access, rather than
            // calling it during base construction.
            this.loggerLazy = new Lazy<ILogger>(this.CreateLogger);
        }

        protected ILogger Logger
        {
            get { return this.loggerLazy.Value; }
        }

        public override bool Execute()
        {
            // The && short-circuits: when Initialize returns false, ExecuteCore never runs and the
            // task reports failure.
            return this.Initialize() && this.ExecuteCore();
        }

        protected virtual bool Initialize()
        {
            if (ServiceLocator.Current != null)
            {
                var compositionService = ServiceLocator.Current.GetService<ICompositionService>();
                AttributedModelServices.SatisfyImportsOnce(compositionService, this);
                return true;
            }

            // With no ServiceLocator, imports stay unset, so the task only warns and returns
            // false.
            this.Logger.LogWarning("Initialize failed. ServiceLocator should be initialized");

            return false;
        }

        protected virtual ILogger CreateLogger()
        {
            return new LogAdapter(this.Log);
        }

        protected abstract bool ExecuteCore();
    }
}
