using System.ComponentModel.Composition;
using System.Windows;
using Telerik.BlackDragon.Client.UI.Services;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    /// <summary>
    /// Shows the simulator's modal windows over its main window.
    /// </summary>
    [Export(typeof(IModalWindowHelper))]
    internal sealed class ModalWindowHelper : IModalWindowHelper
    {
        public bool? Show(Window modalWindow)
        {
            // The dialog service gives its windows an owner already; any other window is shown over the main one.
            var mainWindow = Application.Current.MainWindow;
            if (modalWindow.Owner == null && mainWindow != modalWindow && mainWindow != null && mainWindow.IsLoaded)
            {
                modalWindow.Owner = mainWindow;
            }

            return modalWindow.ShowDialog();
        }
    }
}
