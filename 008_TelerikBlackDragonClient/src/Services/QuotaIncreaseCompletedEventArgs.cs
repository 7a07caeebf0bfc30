namespace Telerik.BlackDragon.Client.Services
{
    using System;

    /// <summary>
    ///     Provides data for the QuotaIncreaseCompleted event.
    /// </summary>
    public class QuotaIncreaseCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Stored as given; a cancelled request may still carry a size, and nothing here ties the
        /// two values together.
        /// </summary>
        private readonly bool cancelled;
        private readonly long newQuotaSize;

        /// <summary>
        ///     Initializes a new instance of the <see cref="QuotaIncreaseCompletedEventArgs" /> class.
        /// </summary>
        /// <param name="newQuotaSize">New storage size.</param>
        /// <param name="cancelled">Quota increase call was cancelled.</param>
        public QuotaIncreaseCompletedEventArgs(long newQuotaSize, bool cancelled)
        {
            this.newQuotaSize = newQuotaSize;
            this.cancelled = cancelled;
        }

        /// <summary>
        ///     The attempt to increase storage size was cancelled.
        /// </summary>
        public bool Cancelled
        {
            // When true, NewQuotaSize comes straight from whoever raised the event and is not
            // checked here.
            get { return this.cancelled; }
        }

        /// <summary>
        ///     New storage size.
        /// </summary>
        public long NewQuotaSize
        {
            get { return this.newQuotaSize; }
        }
    }
}
