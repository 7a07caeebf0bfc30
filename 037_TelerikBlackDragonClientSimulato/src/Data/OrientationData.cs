/*
 * Turns the current Orientation into an angle in degrees and hands it on in two forms: a script
 * line that calls the simulator bridge in the page, and a one-entry dictionary under the
 * "orientation" key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Telerik.BlackDragon.Client.Simulator.Data
{
    public class OrientationData : ISimulatorData
    {
        private const string OrientationKey = "orientation";

        public Orientation Orientation { get; set; }

        public string ToUpdateScript()
        {
            // Invariant formatting keeps the minus sign of -90 plain in any locale.
            return string.Format(CultureInfo.InvariantCulture, " ICE_SimulatorBridge.updateOrietation({0});", this.GetOrientationIntValue());
        }

        public IDictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
                {
                    { OrientationKey, this.GetOrientationIntValue().ToInvariantCultureString() }
                };
        }

        /// <summary>
        /// LandscapeLeft gives -90, LandscapeRight 90 and PortraitUpsideDown 180; portrait and any
        /// other value fall to 0.
        /// </summary>
        private int GetOrientationIntValue()
        {
            switch (this.Orientation)
            {
                case Orientation.LandscapeLeft:
                    return -90;
                case Orientation.PortraitUpsideDown:
                    return 180;
                case Orientation.LandscapeRight:
                    return 90;
                default:
                    return 0;
            }
        }
    }
}
