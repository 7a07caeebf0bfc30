/*
 * A status bar pane that adds badge text and colours, a text colour, optional progress with a flag
 * for it, and a way to begin a progress-reporting operation.
 */
using Telerik.BlackDragon.Client.UI.Panes;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace Telerik.BlackDragon.Client.Modules.Bars.StatusBar.Panes
{
    public interface IStatusBarPane : IPane, INotifyPropertyChanged
    {
        string Badge { get; }

        Color BadgeColor { get; }

        Color TextColor { get; }

        double? Progress { get; }

        bool HasProgress { get; }

        IPaneProgress BeginOperation();
    }
}
