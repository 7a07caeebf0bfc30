using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace Telerik.BlackDragon.Client.Multithreading
{
    /// <summary>
    /// A class that creates a windows made mutex. 
    /// </summary>
    public static class MutexCreator
    {
        /// <summary>
        /// Creates a new mutex instance.
        /// </summary>
        /// <param name="name">The mutext name.</param>
        /// <returns>If such a mutex exists returns it or return a new windows mutex.</returns>
        public static Mutex Create(string name)
        {
            // The ACL grants full control to the Everyone SID, so processes under other accounts
            // can open and wait on the same named mutex.
            var securityIdentifier = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(new MutexAccessRule(securityIdentifier, MutexRights.FullControl, AccessControlType.Allow));

            bool createdNew;

            // false means the mutex is not owned on return; callers acquire it separately, e.g.
            // through MutexLock. The createdNew result is ignored, so an existing mutex with this
            // name is opened just the same.
            return new Mutex(false, name, out createdNew, mutexSecurity);
        }
    }
}
