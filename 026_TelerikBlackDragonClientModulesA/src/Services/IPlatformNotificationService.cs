/*
 * Asynchronous queries for notification data: a summary, the current unread notifications, and
 * read notifications selected by a starting date, whose exact bounds are left to implementations.
 */
namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Common.Data.TapService;

    public interface IPlatformNotificationService
    {
        Task<TapNotificationSummaryData> GetNotificationSummaryAsync();

        Task<IEnumerable<TapNotificationData>> GetUnreadNotificationsAsync();

        Task<IEnumerable<TapNotificationData>> GetReadNotificationsAsync(DateTime fromDate);
    }
}
