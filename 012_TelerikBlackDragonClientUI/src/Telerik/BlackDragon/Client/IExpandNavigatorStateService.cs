/*
 * An event plus a method that raises it, marking that the expand navigator state is complete.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public interface IExpandNavigatorStateService
    {
        event EventHandler ExpandNavigatorStateCompleted;

        void RaiseExpandNavigatorStateCompleted();
    }
}
