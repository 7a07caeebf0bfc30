using System;
using System.ComponentModel.Composition;
using System.Threading;

using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Services;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Commands
{
    /// <summary>
    /// Base class for Cloud Code Debug commands.
    /// </summary>
    public abstract partial class CloudCodeDebugCommandBase : 
        DataNavigatorNodeCommandBase<ApplicationNode>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Gets or sets <see cref="ICloudCodeDebugService"/> instance.
        /// </summary>
        [Import]
        public ICloudCodeDebugService CloudCodeDebugService { get; set; }

        /// <summary>
        /// Gets or sets <see cref="SynchronizationContext"/> instance.
        /// </summary>
        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }
        
        /// <inheritdoc/>
        public void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Each session change refreshes CanExecute through OnSessionsChanged, so the Start,
            // Stop, Restart and Show items update their visibility.
            this.CloudCodeDebugService.SessionsChanged += this.OnSessionsChanged;
        }

        /// <inheritdoc/>
        public override bool CanExecute(ApplicationNode applicationNode)
        {
            // The default rule for the debug commands: enabled only while the application's API
            // key has an active session.
            return this.CloudCodeDebugService.HasActiveSession(applicationNode.ApiKey);
        }

        /// <summary>
        /// Sessions change on background threads; CanExecuteChanged is raised on the UI context.
        /// </summary>
        private void OnSessionsChanged(object sender, EventArgs e)
        {
            this.SynchronizationContext.Post(_ => this.RaiseCanExecuteChanged(), null);
        }
    }
}
