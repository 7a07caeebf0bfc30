/*
 * Wraps another SynchronizationContext and forwards Post and Wait to it unchanged. Send behaves
 * differently. When the caller already runs on the WPF application's dispatcher thread, the
 * callback is invoked directly. From any other thread it goes through the inner context's Send.
 * Send requires Application.Current to be set.
 */
using System;
using System.Threading;
using System.Windows;
namespace Telerik.BlackDragon.Client
{
    public class SparingSynchronizationContext : SynchronizationContext
    {
        private readonly SynchronizationContext innerContext;

        public SparingSynchronizationContext(SynchronizationContext innerContext)
        {
            this.innerContext = innerContext;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            this.innerContext.Post(d, state);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            var currentThread = Thread.CurrentThread;

            if (Application.Current.Dispatcher.Thread != currentThread)
            {
                this.innerContext.Send(d, state);
            }
            else
            {
                d(state);
            }
        }

        public override int Wait(IntPtr[] waitHandles, bool waitAll, int millisecondsTimeout)
        {
            return this.innerContext.Wait(waitHandles, waitAll, millisecondsTimeout);
        }
    }
}
