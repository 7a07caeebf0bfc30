/*
 * Exposes isolated storage space figures as long values and requests a quota increase, whose
 * completion arrives through QuotaIncreaseCompleted.
 */
using System;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IIsolatedStorageSpaceService
    {
        long AvailableFreeSpace { get; }
        long Quota { get; }
        long UsedSize { get; }

        void RequestQuotaIncrease(long newQuotaSize);

        event EventHandler<QuotaIncreaseCompletedEventArgs> QuotaIncreaseCompleted;
    }
}
