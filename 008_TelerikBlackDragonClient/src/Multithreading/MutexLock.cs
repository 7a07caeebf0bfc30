using System;
using System.Threading;

namespace Telerik.BlackDragon.Client.Multithreading
{
    /// <summary>
    /// Holds a lock on a mutex until disposed.
    /// </summary>
    public class MutexLock : IDisposable
    {
        private Mutex mutex;

        /// <summary>
        /// Initializes a new instance of the <see cref="MutexLock"/> class and blocks until no copy of the program is running.
        /// </summary>
        /// <param name="mutex">The mutex to use as lock.</param>
        public MutexLock(Mutex mutex)
        {
            try
            {
                // blocks the running instance until wait state ends
                mutex.WaitOne();
                // The field is set only after the wait succeeds, so Dispose never releases a mutex
                // that was not acquired.
                this.mutex = mutex;
            }
            catch (AbandonedMutexException)
            { 
                // AbandonedMutexException means the previous owner exited without releasing it;
                // ownership still passes to this thread, so it must be released later.
                this.mutex = mutex; // if abandoned, the lock is still acquired
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Releases the mutex.
        /// </summary>
        public void Dispose()
        {
            if (mutex != null)
            {
                // ReleaseMutex must run on the thread that called WaitOne, or it throws
                // ApplicationException. Clearing the field makes a second Dispose a no-op.
                mutex.ReleaseMutex();
                mutex = null;
            }
        }
    }
}
