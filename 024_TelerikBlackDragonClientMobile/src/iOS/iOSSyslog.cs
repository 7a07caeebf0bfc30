/*
 * Wraps the device's syslog_relay service as an observable of whole log lines. The first read of
 * Syslog starts the connection. Text chunks from the connection arrive in OnNext, are split on
 * newlines, and each complete line is pushed through the subject with null characters removed. A
 * trailing partial line is held until the next chunk. A connection error or Dispose runs Cleanup,
 * which closes the connection, completes the subject and lets a later Syslog read reconnect.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using iMobileDeviceSharp;
using iMobileDeviceSharp.Transport;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    internal class iOSSyslog : IObserver<string>, IDisposable
    {
        private readonly IServiceConnectionFactory factory;
        private readonly Subject<string> syslogSubject;
        /// <summary>
        /// Connection and its subscription are set by ConnectAsync and cleared by Cleanup.
        /// </summary>
        private StringConnection connection;
        private IDisposable observableSubscriptionToken;
        private Task connectTask;
        /// <summary>
        /// Text after the last newline of the previous chunk, prefixed to the first line of the
        /// next one.
        /// </summary>
        private string lastFragment = string.Empty;

        internal IObservable<string> Syslog
        {
            get
            {
                // The first read of Syslog starts the connection without awaiting it; later
                // reads reuse the pending attempt unless it failed or the connection was torn down.
                if (this.connectTask == null || this.connectTask.IsFaulted)
                {
                    this.connectTask = ConnectAsync();
                }

                return this.syslogSubject;
            }
        }

        internal iOSSyslog(IServiceConnectionFactory factory)
        {
            this.factory = factory;
            this.syslogSubject = new Subject<string>();
        }

        public void Dispose()
        {
            this.Cleanup();

            this.syslogSubject.Dispose();
        }

        private async Task ConnectAsync()
        {
            var syslogConnection = await this.factory
                                                .ConnectAsync("com.apple.syslog_relay")
                                                .OnDefaultScheduler();

            this.connection = new StringConnection(syslogConnection, 1024);
            // Subscribes this object as the observer, so every received chunk flows through OnNext
            // and connection errors reach OnError.
            this.observableSubscriptionToken = this.connection.Observe().Subscribe(this);
        }

        private void Cleanup()
        {
            // Cleanup only acts once a connection exists; while ConnectAsync is still pending it
            // does nothing.
            if (this.connection != null)
            {
                this.connection.Dispose();
                this.connection = null;
                // Clearing the task lets the next Syslog read start a fresh connection.
                this.connectTask = null;

                if (this.observableSubscriptionToken != null)
                {
                    this.observableSubscriptionToken.Dispose();
                    this.observableSubscriptionToken = null;
                }

                this.syslogSubject.OnCompleted();
            }
        }

        void IObserver<string>.OnNext(string value)
        {
            // With lastFragment "ab" and chunk "cd\nef\ng", this reports "abcd" and "ef" and keeps
            // "g". A chunk with no newline is reported at once, prefixed by any fragment. A chunk
            // ending in a newline leaves an empty fragment.
            var logs = value.Split('\n');
            this.ReportNext(this.lastFragment + logs.First());
            this.lastFragment = string.Empty;

            if (logs.Length > 1)
            {
                // Skips the first piece, already reported, and the last one, which may be an
                // unfinished line.
                foreach (var log in logs.Skip(1).Take(logs.Length - 2))
                {
                    this.ReportNext(log);
                }
                this.lastFragment = logs.Last();
            }
        }

        void IObserver<string>.OnError(Exception error)
        {
            // A failing connection is torn down and subscribers see the subject complete.
            this.Cleanup();
        }

        /// <summary>
        /// Completion of the underlying stream is ignored; only an error or Dispose ends the
        /// subject.
        /// </summary>
        void IObserver<string>.OnCompleted()
        {
        }

        private void ReportNext(string next)
        {
            // The syslog entries may contain a null character at the end
            next = next.Replace("\0", string.Empty);
            this.syslogSubject.OnNext(next);
        }
    }
}
