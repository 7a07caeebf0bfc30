/*
 * Generic contract for the panes of one pane type, with a settable current pane. Changes to the
 * collection and to the current pane are reported by separate events.
 */
namespace Telerik.BlackDragon.Client.UI.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using Telerik.BlackDragon.Client.UI.Panes;

    public interface IPaneService<TPane>
        where TPane : IPane
    {
        event EventHandler CurrentPaneChanged;

        event NotifyCollectionChangedEventHandler PanesChanged;

        IEnumerable<TPane> Panes { get; }

        TPane CurrentPane { get; set; }
    }
}
