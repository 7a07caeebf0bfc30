/*
 * Contract for asynchronous search that reports its results through the SearchCompleted event.
 */
using System;

namespace Telerik.Windows.Controls.Map
{
    public interface ISearchProvider
    {
        event EventHandler<SearchCompletedEventArgs> SearchCompleted;

        void SearchAsync(SearchRequest request);
    }
}
