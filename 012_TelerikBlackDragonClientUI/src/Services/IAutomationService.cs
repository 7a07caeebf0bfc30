/*
 * A single entry point that applies automation properties to an element for a given context.
 */
using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Services
{
    public interface IAutomationService
    {
        void ApplyAutomationProperties(DependencyObject target, object context);
    }
}
