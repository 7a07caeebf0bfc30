using System;

namespace iMobileDeviceSharp.Lockdown
{
    /// <summary>
    /// Raised when lockdown refuses to pair because the device is locked with a passcode.
    /// </summary>
    public class DeviceLockedException : Exception
    {
        public DeviceLockedException()
            : base("The device is locked with a passcode. Unlock it and try again.")
        {
        }
    }
}
