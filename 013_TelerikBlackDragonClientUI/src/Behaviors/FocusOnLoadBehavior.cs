using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// This behavior represents a behavior for setting the keyboard focus to any <see cref="System.Windows.FrameworkElement"/> control when the control initially loads.
    /// </summary>
    public class FocusOnLoadBehavior : FocusOnLoadBehavior<FrameworkElement>
    {
    }
}
