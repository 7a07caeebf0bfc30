namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using Microsoft.VisualStudioTools.Project;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Client.Services;

    /// <summary>
    /// Watches the one project run in the simulator: a changed property sends the simulator its new configuration,
    /// an added, deleted or changed item makes it refresh.
    /// </summary>
    [Export(typeof(ISimulatorNotificationService))]
    public class SimulatorNotificationService : ISimulatorNotificationService
    {
        private IWelmelinProject monitoredProject;

        [Import]
        public ISimulatorChangeNotification SimulatorChangeNotification { get; set; }

        [Import]
        public ISimulatorService SimulatorService { get; set; }

        [Import]
        public ICommunicationService CommunicationService { get; set; }

        /// <inheritdoc/>
        public void StartMonitor(IWelmelinProject project)
        {
            this.StopMonitor();
            this.monitoredProject = project;

            // The simulator's messages (its console among them) come on the channels prefixed with its process id.
            var processId = this.SimulatorService.RunningSimulatorProcessId;
            if (processId.HasValue)
            {
                this.CommunicationService.ChannelPrefix = processId.Value.ToString(CultureInfo.InvariantCulture);
            }

            project.MetadataPropertyChanged += this.OnMetadataPropertyChanged;
            var projectNode = project as ProjectNode;
            if (projectNode != null)
            {
                projectNode.ItemAdded += this.OnItemChanged;
                projectNode.ItemDeleted += this.OnItemChanged;
                projectNode.ItemChanged += this.OnItemChanged;
            }
        }

        /// <inheritdoc/>
        public void StopMonitor(IWelmelinProject project)
        {
            if (project == this.monitoredProject)
            {
                this.StopMonitor();
            }
        }

        /// <inheritdoc/>
        public void StopMonitor()
        {
            var project = this.monitoredProject;
            if (project == null)
            {
                return;
            }

            this.monitoredProject = null;
            project.MetadataPropertyChanged -= this.OnMetadataPropertyChanged;
            var projectNode = project as ProjectNode;
            if (projectNode != null)
            {
                projectNode.ItemAdded -= this.OnItemChanged;
                projectNode.ItemDeleted -= this.OnItemChanged;
                projectNode.ItemChanged -= this.OnItemChanged;
            }
        }

        private void OnMetadataPropertyChanged(object sender, MetadataPropertyChangedEventArgs e)
        {
            this.SimulatorChangeNotification.OnContentsChanged((IWelmelinProject)sender, true);
        }

        private void OnItemChanged(object sender, HierarchyNodeEventArgs e)
        {
            this.SimulatorChangeNotification.OnContentsChanged((IWelmelinProject)sender, false);
        }
    }
}
