/*
 * Adapts SynchronizationContext.Send and Post to parameterless Actions by wrapping each Action in
 * a callback that ignores its null state argument. Send runs synchronously, while Post queues the
 * work.
 */
using System;
using System.Threading;

namespace Telerik.BlackDragon.Client
{
    public static class SynchronizationContextExtensions
    {
        public static void Send(this SynchronizationContext context, Action action)
        {
            context.Send(_ => action(), null);
        }

        public static void Post(this SynchronizationContext context, Action action)
        {
            context.Post(_ => action(), null);
        }
    }
}
