/*
 * Tracks the developer tools' element and dock side for the view. Once MEF has set
 * SimulatorLoadService, OnImportsSatisfied subscribes to its load and unload events: a load puts
 * DevTools.Element into TabsViewModel, which notifies bindings, and then raises Focused, while an
 * unload clears TabsViewModel to null. DockSide starts at Right and raises DockSideChanged only
 * when its value changes.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Client.Simulator.Services;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.MobileSimulator.ViewModels
{
    /// <summary>
    /// The simulator's developer tools beside the simulated device: while they are loaded, TabsViewModel is their
    /// browser, which gets the focus.
    /// </summary>
    [Export]
    public class DevToolsViewModel : NotificationObject, IPartImportsSatisfiedNotification
    {
        private object tabsViewModel;
        private DockSide dockSide = DockSide.Right;

        public event EventHandler Focused;

        public event EventHandler<EventArgs<DockSide>> DockSideChanged;

        [Import]
        public ISimulatorLoadService SimulatorLoadService { get; set; }

        public object TabsViewModel
        {
            get { return this.tabsViewModel; }
            private set
            {
                this.tabsViewModel = value;
                this.RaisePropertyChanged(() => this.TabsViewModel);
            }
        }

        public DockSide DockSide
        {
            get { return this.dockSide; }
            set
            {
                // Setting the same side again raises nothing, so handlers see only real changes.
                if (this.dockSide != value)
                {
                    this.dockSide = value;
                    this.DockSideChanged?.Invoke(this, new EventArgs<DockSide>(value));
                }
            }
        }

        /// <summary>
        /// MEF calls this after setting the imports, so SimulatorLoadService is already available
        /// for the subscriptions.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.SimulatorLoadService.DevToolsLoaded += (sender, e) =>
            {
                // TabsViewModel is set before Focused is raised, so focus handlers find the
                // element already bound.
                this.TabsViewModel = this.SimulatorLoadService.DevTools.Element;
                this.Focused?.Invoke(this, EventArgs.Empty);
            };
            this.SimulatorLoadService.DevToolsUnloaded += (sender, e) => this.TabsViewModel = null;
        }
    }
}
