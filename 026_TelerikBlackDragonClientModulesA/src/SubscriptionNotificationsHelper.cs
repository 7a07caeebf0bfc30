/*
 * Builds the user-facing expiration text for a tenant and decides whether to show it. The tenant's
 * time left and license type pick one of three message sets: expired, under one day, or N days.
 * The two public entry points then fill the action and punctuation placeholders with either
 * click-here or yes/no wording. TenantExtensions decides when a notification is due: trials within
 * three days of expiring, other licenses once they are soft-expired.
 */
using System;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Properties;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule
{
    public static class SubscriptionNotificationsHelper
    {
        public static string GetExpirationMessageForClickAction(Tenant tenant)
        {
            string message = GetExpirationMessage(tenant.TimeToExpiration().TotalDays, tenant.IsTrial());

            return FormatExpirationMessage(message, Resources.ClickHereActionMessage, Resources.ClickHerePunctuationMark);
        }

        public static string GetExpirationMessageForYesNoAction(Tenant tenant)
        {
            string message = GetExpirationMessage(tenant.TimeToExpiration().TotalDays, tenant.IsTrial());

            return FormatExpirationMessage(message, Resources.YesNoActionMessage, Resources.YesNoPunctuationMark);
        }

        private static string GetExpirationMessage(double daysToExpiration, bool isTrial)
        {
            // Negative days means expired. Values from 0 up to just under 1 use the under-one-day
            // text. Exactly 1.0 falls through to the N-days branch.
            if (daysToExpiration < 0)
            {
                return isTrial ? Resources.TrialExpired : Resources.SubscriptionExpired;
            }
            else if (daysToExpiration < 1)
            {
                return isTrial ? Resources.TrialExpiresInLessThanOneDay : Resources.SubscriptionExpiresInLessThanOneDay;
            }
            else
            {
                var format = isTrial ? Resources.TrialExpiresInLessThanNDays : Resources.SubscriptionExpiresInLessThanNDays;
                // Ceiling rounds up, so 2.3 days prints as 3. Because this branch needs at least
                // one day, the printed number is never below 1.
                return String.Format(format, Math.Ceiling(daysToExpiration));
            }
        }

        private static string FormatExpirationMessage(string message, string actionMessage, string punctuation)
        {
            // Markers must match the resource text exactly. A resource without a marker is
            // returned unchanged for that marker.
            return message
                .Replace("<ACTIONMESSAGE>", actionMessage)
                .Replace("<PUNCTUATION>", punctuation);
        }
    }

    public static class TenantExtensions
    {
        private static readonly TimeSpan trialNotificationSpan = TimeSpan.FromDays(3);

        public static bool ShouldShowExpirationNotification(this Tenant tenant)
        {
            var isTrial = tenant.IsTrial();
            var tenantExpiration = tenant.TimeToExpiration();

            // A trial already past expiry has a negative TimeToExpiration, so it also passes the
            // three-day test. Non-trials ignore the time span entirely.
            return (isTrial && tenantExpiration <= trialNotificationSpan) || (!isTrial && tenant.IsSoftExpired());
        }

        public static bool IsTrial(this Tenant tenant)
        {
            return tenant.LicenseType == LicenseType.Trial;
        }
    }
}
