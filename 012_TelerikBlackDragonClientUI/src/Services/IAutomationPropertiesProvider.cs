/*
 * A provider says through CanApply whether it handles a target and context, and Apply then sets
 * its properties.
 */
using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Services
{
    public interface IAutomationPropertiesProvider
    {
        bool CanApply(DependencyObject target, object context);

        void Apply(DependencyObject target, object context);
    }
}
