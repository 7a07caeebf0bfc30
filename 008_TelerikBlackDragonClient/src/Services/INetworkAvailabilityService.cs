/*
 * Network availability flag with an event raised when it changes.
 */
using System;

namespace Telerik.BlackDragon.Client.Services
{
    public interface INetworkAvailabilityService
    {
        bool IsNetworkAvilable { get; }
        event EventHandler NetworkAvailabilityChanged;
    }
}
