/*
 * Abstracts running an async delegate from a synchronous call and switching back to the main
 * thread.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public interface IDeadlocksMitigationService
    {
        void Run(Func<Task> asyncMethod);
        Task SwitchToMainThreadAsync();
    }
}
