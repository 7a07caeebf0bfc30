/*
 * Lets synchronous callers take values from async work through IDeadlocksMitigationService: Get
 * stores the delegate's awaited result in a captured local that the lambda passed to Run assigns,
 * and TryRun layers a timeout over Get.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public static class DeadlocksMitigationServiceExtensions
    {
        public static TResult Get<TResult>(this IDeadlocksMitigationService service, Func<Task<TResult>> action)
        {
            TResult result = default(TResult);

            service.Run(async () =>
            {
                result = await action();
            });

            return result;
        }

        public static bool TryRun<TResult>(this IDeadlocksMitigationService service, Func<Task<TResult>> action, int timeout, out TResult result)
        {
            try
            {
                // The task is wrapped by TimeoutAfter; only a TimeoutException turns into false
                // with a default result, and any other exception still propagates to the caller.
                result = service.Get(() => action().TimeoutAfter(timeout));
                return true;
            }
            catch (TimeoutException)
            {
                result = default(TResult);
                return false;
            }
        }
    }
}
