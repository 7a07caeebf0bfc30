/*
 * Wraps a suspend/resume pair in an IDisposable so notifications can be paused for the length of a
 * using block. BeginSuspendNotifications suspends the target at once and returns a handler whose
 * Dispose resumes it. The IEnumerable overload casts with `as`, so a collection that does not
 * implement ISuspendNotifications gets a handler that does nothing.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Collections
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ISuspendNotificationsExtensions
    {
        public static IDisposable BeginSuspendNotifications(this IEnumerable target)
        {
            return (target as ISuspendNotifications).BeginSuspendNotifications();
        }

        public static IDisposable BeginSuspendNotifications(this ISuspendNotifications target)
        {
            if (target != null)
            {
                target.SuspendNotifications();
            }

            return new SuspendNotificationsHandler(target);
        }

        class SuspendNotificationsHandler : IDisposable
        {
            private ISuspendNotifications target;

            public SuspendNotificationsHandler(ISuspendNotifications target)
            {
                this.target = target;
            }

            public void Dispose()
            {
                if (target != null)
                {
                    target.ResumeNotifications();
                    // Clearing the reference means a second Dispose call does not resume the
                    // target again.
                    target = null;
                }
            }
        }
    }
}
