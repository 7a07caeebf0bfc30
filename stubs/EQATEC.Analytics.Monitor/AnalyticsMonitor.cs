// Stand-in for the EQATEC analytics monitor (an outside analytics service). It keeps the started state that
// its callers read, and queues each tracked feature and exception as a monitor queues them to send; it sends
// nothing anywhere.
using System;
using System.Collections.Concurrent;

namespace EQATEC.Analytics.Monitor
{
    public interface IAnalyticsMonitor : IDisposable
    {
        IStatus Status { get; }

        void Start();

        void Stop();

        void TrackFeature(string featureName);

        void TrackException(Exception exception, string contextMessage);

        void SetInstallationInfo(string installationId);
    }

    public interface IStatus
    {
        bool IsStarted { get; }
    }

    public interface IAnalyticsMonitorSettings
    {
        string ProductId { get; }

        bool UseSSL { get; set; }
    }

    public static class AnalyticsMonitorFactory
    {
        public static IAnalyticsMonitorSettings CreateSettings(string productId)
        {
            return new AnalyticsMonitorSettings(productId);
        }

        public static IAnalyticsMonitor CreateMonitor(IAnalyticsMonitorSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Apart from the null check, the settings are ignored here, so no product id or UseSSL
            // value reaches the monitor; the EQATEC monitor reports its data under that product
            // id.
            return new AnalyticsMonitor();
        }

        private class AnalyticsMonitorSettings : IAnalyticsMonitorSettings
        {
            public AnalyticsMonitorSettings(string productId)
            {
                this.ProductId = productId;
            }

            public string ProductId { get; private set; }

            public bool UseSSL { get; set; }
        }

        public class AnalyticsMonitor : IAnalyticsMonitor, IStatus
        {
            private bool isDisposed;

            /// <summary>
            /// What the monitor would send: "feature:Name" or "exception:Type:context", in tracking order.
            /// </summary>
            public ConcurrentQueue<string> Queued { get; } = new ConcurrentQueue<string>();

            public IStatus Status
            {
                get { return this; }
            }

            public bool IsStarted { get; private set; }

            public void Start()
            {
                if (this.isDisposed)
                {
                    throw new ObjectDisposedException("AnalyticsMonitor");
                }

                this.IsStarted = true;
            }

            public void Stop()
            {
                this.IsStarted = false;
            }

            public void TrackFeature(string featureName)
            {
                this.Queued.Enqueue("feature:" + featureName);
            }

            public void TrackException(Exception exception, string contextMessage)
            {
                this.Queued.Enqueue("exception:" + exception.GetType().Name + ":" + contextMessage);
            }

            /// <summary>
            /// The installation id is dropped in this stub; the EQATEC monitor attaches it to what
            /// it reports.
            /// </summary>
            public void SetInstallationInfo(string installationId)
            {
            }

            public void Dispose()
            {
                this.IsStarted = false;
                this.isDisposed = true;
            }
        }
    }
}
