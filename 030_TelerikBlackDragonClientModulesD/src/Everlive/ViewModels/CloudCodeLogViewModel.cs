/*
 * Lists cloud code log entries and lets the user refresh or clear them through two commands. Each
 * command does nothing when IsBusy is already true; otherwise it runs through
 * ExecuteBusyActionAsync. Each first empties the base class's selected and protected item
 * collections, then calls the log context supplied through OutputContext. That context must be set
 * before either command runs. Refresh passes the fetched descriptors to LoadItems, while clear
 * leaves the item list alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ViewModels
{
    //use composition to prevent shared instance with view data context
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CloudCodeLogViewModel : ItemSelectionViewModel<CloudCodeLogDescriptor>
    {
        private readonly DelegateCommand refreshOutputCommand;
        private readonly DelegateCommand clearOutputCommand;
        /// <summary>
        /// Null until OutputContext is assigned; both busy actions dereference it.
        /// </summary>
        private ICloudCodeLogContext cloudCodeLogContext;

        public ICommand RefreshOutputCommand
        {
            get { return this.refreshOutputCommand; }
        }

        public ICommand ClearOutputCommand
        {
            get { return this.clearOutputCommand; }
        }

        public ICloudCodeLogContext OutputContext
        {
            get { return cloudCodeLogContext; }
            set { cloudCodeLogContext = value; }
        }

        public CloudCodeLogViewModel()
        {
            this.refreshOutputCommand = new DelegateCommand(this.LoadCloudCodeLog);
            this.clearOutputCommand = new DelegateCommand(this.ClearCloudCodeLog);
        }

        public void LoadCloudCodeLog()
        {
            if (!IsBusy)
            {
                this.ExecuteBusyActionAsync(async () =>
                    {
                        // Resetting before the await drops stale selections even if the fetch then
                        // throws.
                        this.ResetCloudCodeLog();

                        var cloudCodeLogs = await cloudCodeLogContext.GetCloudCodeLog();

                        LoadCloudCodeLog(cloudCodeLogs);
                    });
            }
        }

        public void ClearCloudCodeLog()
        {
            if (!IsBusy)
            {
                this.ExecuteBusyActionAsync(async () =>
                {
                    this.ResetCloudCodeLog();

                    // Nothing is reloaded after clearing, so items last given to LoadItems stay.
                    await cloudCodeLogContext.ClearCloudCodeLog();
                });
            }
        }

        private void ResetCloudCodeLog()
        {
            base.SelectedItems.Clear();
            base.ProtectedItems.Clear();
        }

        /// <summary>
        /// Receives the awaited result from the parameterless LoadCloudCodeLog.
        /// </summary>
        private void LoadCloudCodeLog(IEnumerable<CloudCodeLogDescriptor> cloudCodeLogs)
        {
            this.LoadItems(cloudCodeLogs);
        }
    }
}
