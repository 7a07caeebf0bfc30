/*
 * Base class for menu commands that are enabled only while a WelmelinProjectNode is selected. The
 * imported selection service's SelectionChanged event goes through OnSelectionChanged into the
 * overridable OnSolutionSelectionChanged. That method raises CanExecuteChanged, so the menu asks
 * CanExecute again.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Commands
{
    public abstract class WelmelinProjectMenuCommand : MenuCommandBase
    {
        private ISolutionExplorerSelectionService selectionService;

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public ISolutionExplorerSelectionService SelectionService
        {
            get
            {
                return this.selectionService;
            }
            // Moves the event subscription from the old service to the new one, so the command
            // listens to at most one service. Assigning the instance it already holds is ignored,
            // so the handler is never attached twice.
            set
            {
                if (this.selectionService != value)
                {
                    if (this.selectionService != null)
                    {
                        this.SelectionService.SelectionChanged -= this.OnSelectionChanged;
                    }

                    this.selectionService = value;

                    if (value != null)
                    {
                        this.SelectionService.SelectionChanged += this.OnSelectionChanged;
                    }
                }
            }
        }

        /// <summary>
        /// SelectionService must have been imported before the menu calls this.
        /// </summary>
        public override bool CanExecute()
        {
            var project = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            return project != null;
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            OnSolutionSelectionChanged();
        }

        protected virtual void OnSolutionSelectionChanged()
        {
            RaiseCanExecuteChanged();
        }
    }
}
