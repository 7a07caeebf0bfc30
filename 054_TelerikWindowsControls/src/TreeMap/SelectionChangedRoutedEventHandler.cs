using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents the method that handles the SelectionChanged event.
    /// </summary>
    public delegate void SelectionChangedRoutedEventHandler(object sender, SelectionChangedRoutedEventArgs e);
}
