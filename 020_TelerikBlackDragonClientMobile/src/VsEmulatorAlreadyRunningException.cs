/*
 * A parameterless exception type whose meaning lies in the type alone.
 */
using System;

namespace Telerik.BlackDragon.Client.Mobile
{
    public class VsEmulatorAlreadyRunningException : Exception
    {
        public VsEmulatorAlreadyRunningException()
        {
        }
    }
}
