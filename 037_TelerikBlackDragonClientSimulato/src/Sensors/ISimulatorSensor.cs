/*
 * Two MEF contracts marked InheritedExport, so every implementing type is exported under its
 * interface: an audio player and a named sensor.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    [InheritedExport]
    public interface IAudioPlayer
    {
        System.Threading.Tasks.Task Play(System.Uri source);
        void Pause();
        void Stop();
        double GetCurrentPosition();
        double GetDuration();
    }

    [InheritedExport]
    public interface ISimulatorSensor
    {
        string ServiceName { get; }
        /// <summary>
        /// Handlers keyed by method name.
        /// </summary>
        IDictionary<string, System.Action<CallbackInvocator, string>> Methods { get; }

        void Reset();
    }
}
