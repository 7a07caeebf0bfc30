/*
 * Keeps command target objects under names. Registering and unregistering each have their own
 * event, and GetCommandTargets returns the objects filed under a given name.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public interface ICommandTargetRegister
    {
        event EventHandler<CommandTargetEventArgs> CommandTargetRegistered;
        event EventHandler<CommandTargetEventArgs> CommandTargetUnregistered;

        void RegisterCommandTarget(string name, object commandTarget);
        void UnregisterCommandTarget(string name, object commandTarget);
        IEnumerable<object> GetCommandTargets(string name);
    }
}
