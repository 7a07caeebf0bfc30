/*
 * Translates lifecycle event names sent by the tutorials page into .NET events.
 */
namespace Telerik.BlackDragon.Client.Tutorials.NativeJsBridges
{
    using System;
    using System.ComponentModel.Composition;
    using Common.Helpers;
    using Logging;

    [Export]
    public class LifeCycleBridge
    {
        public event EventHandler AppReady;

        [Import]
        public ILogger Logger { get; set; }

        public void Raise(string eventName)
        {
            // Only "ready" is known, and it raises AppReady. Any other name, including null, is
            // logged silently and otherwise ignored.
            switch (eventName)
            {
                case "ready":
                    EventHelper.RaiseEvent(this, this.AppReady);
                    break;
                default:
                    this.Logger.LogSilently("Tutorials.LifeCycleBridge: event not found - " + eventName);
                    break;
            }
        }
    }
}
