/*
 * Restores and saves a window's bounds and maximized state through an ApplicationSettingsBase,
 * which must define the WindowTop, WindowLeft, WindowWidth, WindowHeight and WindowMaximized
 * properties. SetPosition applies the stored bounds only when WindowSizingHelper finds them on a
 * monitor, then maximizes the window if the flag is set. SavePosition writes the normal bounds and
 * the flag, then saves.
 */
using System.Configuration;
using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Helpers
{
    public static class WindowPositionHelper
    {
        private static readonly string top = "WindowTop";
        private static readonly string left = "WindowLeft";
        private static readonly string width = "WindowWidth";
        private static readonly string height = "WindowHeight";
        private static readonly string maximized = "WindowMaximized";

        public static void SetPosition(ApplicationSettingsBase settings, Window window)
        {
            int storedTop = GetPropertyValue<int>(settings, top);
            int storedLeft = GetPropertyValue<int>(settings, left);
            int storedWidth = GetPropertyValue<int>(settings, width);
            int storedHeight = GetPropertyValue<int>(settings, height);

            // Stored bounds that no longer touch any monitor, such as after a monitor was removed,
            // are skipped, and the window keeps its own size and place.
            bool isInMonitorArea = WindowSizingHelper.IsInMonitorArea(storedTop, storedLeft, storedWidth, storedHeight);
            if (isInMonitorArea)
            {
                window.Top = storedTop;
                window.Left = storedLeft;
                window.Height = storedHeight;
                window.Width = storedWidth;
            }

            // Maximizing after the bounds are set keeps them as the size the window returns to
            // when restored.
            if (GetPropertyValue<bool>(settings, maximized))
            {
                window.WindowState = System.Windows.WindowState.Maximized;
            }
        }
        public static void SavePosition(ApplicationSettingsBase settingsProperties, Window window)
        {
            // A maximized window's Top, Left, Width and Height describe the maximized area, so
            // RestoreBounds supplies the normal bounds to store.
            if (window.WindowState == System.Windows.WindowState.Maximized)
            {
                SetPropertyValue(settingsProperties, top, window.RestoreBounds.Top);
                SetPropertyValue(settingsProperties, left, window.RestoreBounds.Left);
                SetPropertyValue(settingsProperties, height, window.RestoreBounds.Height);
                SetPropertyValue(settingsProperties, width, window.RestoreBounds.Width);
                SetPropertyValue(settingsProperties, maximized, true);
            }
            else
            {
                SetPropertyValue(settingsProperties, top, window.Top);
                SetPropertyValue(settingsProperties, left, window.Left);
                SetPropertyValue(settingsProperties, height, window.Height);
                SetPropertyValue(settingsProperties, width, window.Width);
                SetPropertyValue(settingsProperties, maximized, false);
            }

            settingsProperties.Save();
        }


        private static T GetPropertyValue<T>(ApplicationSettingsBase settings, string property)
        {
            // Convert.ChangeType turns the stored object into T, for example a stored double into
            // an int.
            return (T)System.Convert.ChangeType(settings.PropertyValues[property].PropertyValue, typeof(T));
        }

        private static void SetPropertyValue(ApplicationSettingsBase settings, string property, object value)
        {
            settings.PropertyValues[property].PropertyValue = value;
        }
    }
}
