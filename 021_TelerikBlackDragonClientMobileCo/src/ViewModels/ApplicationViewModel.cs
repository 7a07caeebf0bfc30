/*
 * Holds one application's per-configuration view models and keeps two derived states current.
 * UsesSameApplicationIdentifier is true when configurations share an identifier, and the save
 * command is enabled only while no configuration has errors. Each configuration view model is
 * created through AddConfigurationViewModel, which subscribes to its PropertyChanged event. Every
 * change re-evaluates the shared-identifier flag and re-queries the save command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.Windows.Data;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public class ApplicationViewModel : ViewModelBase, ICloneable
    {
        private readonly RadObservableCollection<ConfigurationApplicationViewModel> configurationViewModels;
        private readonly DelegateCommand saveSettingsCommand;

        public IEnumerable<ConfigurationApplicationViewModel> ConfigurationViewModels { get { return this.configurationViewModels; } }

        public ICommand SaveSettingsCommand { get { return this.saveSettingsCommand; } }

        public bool UsesSameApplicationIdentifier { get; private set; }

        public ApplicationViewModel()
        {
            this.configurationViewModels = new RadObservableCollection<ConfigurationApplicationViewModel>();
            // The command's enabled state comes from CanExecuteSave, and
            // OnConfigurationViewModelPropertyChanged tells bound controls to query it again.
            this.saveSettingsCommand = new DelegateCommand(() => { }, () => this.CanExecuteSave());
        }

        private bool CanExecuteSave()
        {
            return !this.ConfigurationViewModels.Any(configuration => configuration.HasErrors);
        }

        /// <summary>
        /// Builds each copy through AddConfigurationViewModel from the configuration, identifier
        /// and display name. The clone's items are therefore new objects that report changes to the
        /// clone, not to this instance.
        /// </summary>
        public object Clone()
        {
            var clone = new ApplicationViewModel();

            foreach (var applicationViewModel in this.ConfigurationViewModels)
            {
                clone.AddConfigurationViewModel(applicationViewModel.Configuration, applicationViewModel.ApplicationIdentifier, applicationViewModel.DisplayName);
            }

            return clone;
        }

        public void AddConfigurationViewModel(string configuration, string appIdentifier, string displayName)
        {
            var configurationViewModel = new ConfigurationApplicationViewModel(configuration, appIdentifier, displayName);
            // Without this subscription, edits to the configuration would not update the flag or
            // the save command.
            configurationViewModel.PropertyChanged += this.OnConfigurationViewModelPropertyChanged;
            this.configurationViewModels.Add(configurationViewModel);

            this.EvaluateUsesSameApplicationIdentifier();
        }

        /// <summary>
        /// Collects the warnings of every configuration and keeps only the first warning for each
        /// title. For example, two configurations that both raise the iOS warning yield it once.
        /// </summary>
        public IEnumerable<ValidationWarning> GetAppIdentifierWarnings()
        {
            var validationWarnings = new List<ValidationWarning>();
            foreach (var configurationViewModel in this.ConfigurationViewModels)
            {
                validationWarnings.AddRange(configurationViewModel.AppIdentifierWarnings);
            }

            var appIdentifierWarnings = validationWarnings
                .GroupBy(warning => warning.Title)
                .Select(group => group.First());

            return appIdentifierWarnings;
        }

        private void OnConfigurationViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.EvaluateUsesSameApplicationIdentifier();
            this.saveSettingsCommand.RaiseCanExecuteChanged();
        }

        private void EvaluateUsesSameApplicationIdentifier()
        {
            // Grouping uses the default string equality, so the match is case-sensitive. For
            // example, identifiers "a.b", "a.b" and "a.c" form a group of two, and the flag
            // becomes true. An empty collection gives false.
            this.UsesSameApplicationIdentifier = this.ConfigurationViewModels
                .GroupBy(configurationViewModel => configurationViewModel.ApplicationIdentifier)
                .Any(group => group.Count() > 1);
        }
    }
}
