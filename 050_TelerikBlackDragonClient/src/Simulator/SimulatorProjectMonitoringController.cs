/*
 * Reacts to project, simulator and user settings events from MEF-imported services. It stops
 * simulator monitoring when a project is unregistered or the simulator exits. On a settings change
 * it asks the simulator to refresh the first registered project.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.Simulator.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Simulator
{
	internal class SimulatorProjectMonitoringController : IController, IPartImportsSatisfiedNotification
	{
		[Import]
		public ISimulatorService SimulatorService { get; set; }

		[Import]
		public IWelmelinProjectRegistry WelmelinProjectRegistry { get; set; }

		[Import]
		public ISimulatorNotificationService SimulatorNotificationService { get; set; }

		[Import]
		public ISimulatorConfigurationService SimulatorConfigurationService { get; set; }

		[Import]
		public ISimulatorChangeNotification SimulatorChangeNotification { get; set; }

		[Import]
		public IUserSettingsService UserSettingsService { get; set; }

		/// <summary>
		/// Subscriptions are made here because MEF has set every import by now, and the handlers
		/// use these properties.
		/// </summary>
		public void OnImportsSatisfied()
		{
			this.WelmelinProjectRegistry.Unregistered += this.OnProjectUnregistered;
			this.SimulatorService.SimulatorExited += this.OnSimulatorExited;
			this.UserSettingsService.SettingsChanged += this.OnUserSettingsServiceSettingsChanged;
		}

		private void OnUserSettingsServiceSettingsChanged(object sender, EventArgs e)
		{
			// It acts only while the simulator runs and at least one project is registered. Only
			// the first registered project is considered, and only if its type is supported.
			if (this.SimulatorService.IsSimulatorRunning && 
				this.WelmelinProjectRegistry.Items.Any())
			{
				var metadataObject = this.WelmelinProjectRegistry.Items.First();
				if (metadataObject != null && this.SimulatorConfigurationService.IsSupportedProjectType(metadataObject))
				{
					this.SimulatorChangeNotification.OnContentsChanged(metadataObject, true);
				}
			}
		}

		private void OnProjectUnregistered(object sender, EventArgs<WelmelinProjectNode> eventArgs)
		{
			this.SimulatorNotificationService.StopMonitor(eventArgs.Value);
		}

		private void OnSimulatorExited(object sender, EventArgs eventArgs)
		{
			// It calls the overload with no project, since the exit event carries none.
			this.SimulatorNotificationService.StopMonitor();
		}
	}
}
