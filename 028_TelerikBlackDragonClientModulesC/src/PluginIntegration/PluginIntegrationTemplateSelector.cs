/*
 * Picks the WPF data template for a plugin-integration page from the runtime type of its view
 * model. The creation and selection view models each get their own configured template, and any
 * other item, null included, gets null.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels;

    public class PluginIntegrationTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ProjectCreationTemplate { get; set; }

        public DataTemplate ProjectSelectionTempalte { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PluginIntegrationProjectCreationViewModel)
            {
                return this.ProjectCreationTemplate;
            }

            if (item is PluginIntegrationProjectSelectionViewModel)
            {
                return this.ProjectSelectionTempalte;
            }

            return null;
        }
    }
}
