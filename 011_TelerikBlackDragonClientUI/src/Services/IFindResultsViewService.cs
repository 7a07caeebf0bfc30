/*
 * Holds find results views that can be added, removed or cleared and observed as a collection. It
 * also tracks an active view, whose changes raise ActiveResultsViewChanged.
 */
namespace Telerik.BlackDragon.Client.UI.Services
{
    using System;
    using Telerik.BlackDragon.Common.Collections;

    public interface IFindResultsViewService
    {
        void AddResultsView(IFindResultsView view);

        void RemoveResultsView(IFindResultsView view);

        void ClearResultsViews();

        IObservableEnumerable<IFindResultsView> ResultsViews { get; }

        IFindResultsView ActiveResultsView { get; set; }

        event EventHandler ActiveResultsViewChanged;
    }
}
