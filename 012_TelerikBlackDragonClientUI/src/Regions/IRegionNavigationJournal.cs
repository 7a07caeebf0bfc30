/*
 * Back and forward history for a navigation target: it records entries, reports whether each
 * direction is open, exposes the current entry and can be cleared.
 */
namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }
        bool CanGoForward { get; }
        IRegionNavigationJournalEntry CurrentEntry { get; }
        INavigateAsync NavigationTarget { get; set;  }

        void GoBack();
        void GoForward();

        void RecordNavigation(IRegionNavigationJournalEntry entry);

        void Clear();
    }
}
