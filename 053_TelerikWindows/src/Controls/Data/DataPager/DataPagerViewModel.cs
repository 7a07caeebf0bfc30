/*
 * Wraps a data source in a paging view and exposes page count, position and navigation checks for
 * a pager. Any source that does not already implement IPagedCollectionView is wrapped in a
 * QueryableCollectionView. Most properties read straight through to that view, so they reflect its
 * current state without being cached here. The navigation methods all pass through CanChangePage,
 * so they return false when there is no source, when the page size is zero or less, or when the
 * view refuses page changes. The view's PropertyChanged notifications are relayed through a weak
 * subscription, which Dispose removes before disposing the view.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataPager
{
    internal class DataPagerViewModel : INotifyPropertyChanged, IWeakEventListener<PropertyChangedEventArgs>, IDisposable
    {
        /// <summary>
        /// Token of the weak PropertyChanged subscription on the paged source. It is null when
        /// there is no subscription, and it is reset to null after unsubscribing, so a second
        /// Dispose does nothing more here.
        /// </summary>
        private WeakEvent.WeakEventToken<PropertyChangedEventArgs> pagedSourcePropertyChangedToken;
        private IPagedCollectionView pagedSource;
        private bool isTotalItemCountFixed;
        /// <summary>
        /// Keeps the page size while there is no paged source, so PageSize still returns the last
        /// value set; it is also updated when a source exists.
        /// </summary>
        private int pageSizeLocal;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ItemCount
        {
            get
            {
                return this.PagedSource == null ? 0 : this.PagedSource.ItemCount;
            }
        }

        public int PageSize
        {
            get
            {
                return this.PagedSource == null ? pageSizeLocal : this.PagedSource.PageSize;
            }
            set
            {
                // The comparison reads the current size from the source when one exists, so
                // setting the size the view already has does nothing.
                if (this.PageSize != value)
                {
                    if (this.PagedSource != null)
                    {
                        this.PagedSource.PageSize = value;
                    }
                    this.pageSizeLocal = value;
                }
            }
        }

        public int PageCount
        {
            get
            {
                if (this.PagedSource != null)
                {
                    if (this.PageSize > 0)
                    {
                        // Rounds up and never goes below one: 23 items at page size 10 give
                        // ceiling(2.3) = 3 pages, and 0 items give 1 page.
                        return Math.Max(1, (int)Math.Ceiling(this.ItemCount / (double)this.PageSize));
                    }

                    // A page size of zero or less means no paging, so all items form a single
                    // page; with no source the count is 0 instead.
                    return 1;
                }

                return 0;
            }
        }

        public int PageIndex
        {
            get
            {
                // -1 signals that there is no source and therefore no current page.
                return this.PagedSource == null ? -1 : this.PagedSource.PageIndex;
            }
            set
            {
                if (this.PageIndex != value)
                {
                    // Goes through MoveToPage, so the assignment is silently ignored whenever
                    // CanChangePage is false.
                    this.MoveToPage(value);
                }
            }
        }

        public bool NeedsPaging
        {
            get
            {
                return this.PageSize > 0;
            }
        }

        public bool IsTotalItemCountFixed
        {
            get
            {
                return this.isTotalItemCountFixed;
            }
            set
            {
                if (this.isTotalItemCountFixed != value)
                {
                    this.isTotalItemCountFixed = value;
                    this.RaisePropertyChanged("IsTotalItemCountFixed");
                }
            }
        }

        public bool CanMoveToFirstPage
        {
            get
            {
                return this.CanChangePage && this.PageIndex > 0;
            }
        }

        public bool MoveToFirstPage()
        {
            return this.CanChangePage && this.PagedSource.MoveToFirstPage();
        }

        public bool CanMoveToLastPage
        {
            get
            {
                // A TotalItemCount of -1 means the total is unknown, so the last page cannot be
                // located and this returns false.
                return this.CanChangePage && this.PagedSource.TotalItemCount != -1 && this.PageIndex < this.PageCount - 1;
            }
        }

        public bool MoveToLastPage()
        {
            return this.CanChangePage && this.PagedSource.MoveToLastPage();
        }

        public bool CanMoveToNextPage
        {
            get
            {
                // Unless the total item count is marked fixed, moving forward is allowed whenever
                // paging is possible. When it is fixed, moving forward is still allowed while the
                // total is unknown (-1), and otherwise only before the last page.
                return this.CanChangePage && (!this.IsTotalItemCountFixed || this.PagedSource.TotalItemCount == -1 || this.PageIndex < this.PageCount - 1);
            }
        }

        public bool MoveToNextPage()
        {
            return this.CanChangePage && this.PagedSource.MoveToNextPage();
        }

        public bool CanChangePage
        {
            get
            {
                return this.PagedSource != null && this.NeedsPaging && this.PagedSource.CanChangePage;
            }
        }

        public bool MoveToPage(int pageIndex)
        {
            return this.CanChangePage && this.PagedSource.MoveToPage(pageIndex);
        }

        public bool CanMoveToPreviousPage
        {
            get
            {
                // Same rule as for the first page: allowed whenever paging is possible and the
                // current page is after page 0.
                return this.CanMoveToFirstPage;
            }
        }

        public bool MoveToPreviousPage()
        {
            return this.CanChangePage && this.PagedSource.MoveToPreviousPage();
        }

        public IPagedCollectionView PagedSource
        {
            get
            {
                return this.pagedSource;
            }
        }

        public DataPagerViewModel(IEnumerable source)
            : this(source, 0, false)
        {
        }

        public DataPagerViewModel(IEnumerable source, int pageSize)
            : this(source, pageSize, false)
        {
        }

        public DataPagerViewModel(IEnumerable source, int pageSize, bool isTotalItemCountFixed)
            : this(source, pageSize, isTotalItemCountFixed, -1)
        {
        }

        /// <summary>
        /// A pageSize of 0 and a pageIndex of -1 mean leave unset. The index is applied only after
        /// the size, because MoveToPage needs a positive page size; with size 0, a requested index
        /// is dropped. Subscribing comes last, so no notifications from the view are relayed during
        /// construction.
        /// </summary>
        public DataPagerViewModel(IEnumerable source, int pageSize, bool isTotalItemCountFixed, int pageIndex)
        {
            this.isTotalItemCountFixed = isTotalItemCountFixed;
            if (source != null)
            {
                this.pagedSource = source as IPagedCollectionView;
                if (this.pagedSource == null)
                {
                    this.pagedSource = new QueryableCollectionView(source);
                }
            }

            if (pageSize != 0)
            {
                this.PageSize = pageSize;
            }

            if (pageIndex != -1)
            {
                this.PageIndex = pageIndex;
            }

            if (this.PagedSource != null)
            {
                this.SubscribeToSourceEvents();
            }
        }

        private void SubscribeToSourceEvents()
        {
            INotifyPropertyChanged propertyNotify = this.PagedSource as INotifyPropertyChanged;
            if (propertyNotify != null)
            {
                // Uses a weak subscription, so the source does not keep this view model alive
                // through its event.
                this.pagedSourcePropertyChangedToken = WeakEvent.Subscribe<INotifyPropertyChanged, PropertyChangedEventArgs>("PropertyChanged", propertyNotify, this);
            }
        }

        private void UnsubscribeFromSourceEvents()
        {
            if (this.pagedSourcePropertyChangedToken != null)
            {
                this.pagedSourcePropertyChangedToken.Unsubscribe();
                this.pagedSourcePropertyChangedToken = null;
            }
        }

        void IWeakEventListener<PropertyChangedEventArgs>.ReceiveWeakEvent(object sender, PropertyChangedEventArgs args)
        {
            // Relays the source's notification unchanged, with the source as sender and the
            // source's own property names, so listeners see the view's changes rather than changes
            // raised by this class.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }

        #region Dispose

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.UnsubscribeFromSourceEvents();
                // Disposes whatever paged source is held, whether it was created here or passed in
                // by the caller. It then drops the reference, so PagedSource returns null and
                // every navigation check returns false.
                IDisposable disposableCollection = this.PagedSource as IDisposable;
                if (disposableCollection != null)
                {
                    disposableCollection.Dispose();
                }
                this.pagedSource = null;
            }
        }

        #endregion
    }
}
