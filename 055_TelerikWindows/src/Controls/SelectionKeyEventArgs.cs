namespace Telerik.Windows.Controls
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Event args that carry a pressed key and its modifiers for selection processing.
    /// </summary>
    internal class SelectionKeyEventArgs : RadRoutedEventArgs
    {
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        public Key Key { get; set; }

        /// <summary>
        /// Gets or sets the key modifiers.
        /// </summary>
        /// <value>The key modifiers.</value>
        public ModifierKeys KeyModifiers { get; set; }
    }
}
