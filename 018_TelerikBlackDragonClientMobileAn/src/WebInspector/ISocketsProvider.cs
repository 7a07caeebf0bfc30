/*
 * Declares a contract for obtaining socket names as a set.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    public interface ISocketsProvider
    {
        /// <summary>
        /// Set semantics mean each name appears at most once.
        /// </summary>
        ISet<string> GetAllSocketNames();
    }
}
