/*
 * Subscribes to an observable while holding the target only through a WeakReference, so the
 * subscription does not keep the target alive. Each value is passed to onNext together with the
 * target while the target still exists. Once the target has been collected, the subscription
 * disposes itself.
 */
using System;
using System.Reactive.Linq;

namespace Telerik.BlackDragon.Client.Extensions
{
    public static class ObservableExtensions
    {
        public static IDisposable SubscribeWeakly<TSource, TTarget>(this IObservable<TSource> observable, TTarget target, Action<TSource, TTarget> onNext) where TTarget : class
        {
            var reference = new WeakReference(target);

            // A closure or instance-method delegate would keep its own Target, which could capture
            // the target strongly and defeat the weak reference.
            if (onNext.Target != null)
            {
                throw new ArgumentException("onNext must refer to a static method, or else the subscription will still hold a strong reference to target");
            }

            IDisposable subscription = null;

            subscription = observable.Subscribe(
                source =>
                {
                    var t = reference.Target as TTarget;
                    if (t != null)
                    {
                        onNext(source, t);
                    }
                    else
                    {
                        // Disposal happens on the first value that arrives after collection; with
                        // no further values, the subscription stays attached.
                        subscription.Dispose();
                    }
                });

            return subscription;
        }
    }
}
