/*
 * Starts an emulator for one virtual device and streams its output.
 */
using System;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    internal interface IAndroidEmulator
    {
        IObservable<string> Run(IAndroidVirtualDevice avd);
    }
}
