/*
 * Exposes the simulated device's position and motion for editing, keeping every value in the
 * imported settings object rather than in fields. Setters clamp input with CoerceValue: latitude
 * to ±90, longitude to ±180, heading to 0–360, and accuracy, altitude accuracy and speed to zero
 * or more. Altitude is stored as given. Only latitude, longitude and heading changes also raise
 * LocationChanged.
 */
using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    [Export]
    public class GeoLocationViewModel : SimulatorPaneBarViewModel
    {
        public const double LatitudeMinValue = -90;
        public const double LatitudeMaxValue = 90;
        public const double LongitudeMinValue = -180;
        public const double LongitudeMaxValue = 180;
        public const double HeadingMaxValue = 360;
        public const double HeadingMinValue = 0;

        /// <summary>
        /// Raised only for latitude, longitude and heading changes, after the property
        /// notification.
        /// </summary>
        public event EventHandler LocationChanged;

        [Import]
        public ISimulatorSettings Settings { get; set; }

        public double Latitude
        {
            get { return this.Settings.Latitude; }
            set
            {
                // The comparison uses the raw value, before clamping. With 90 stored, setting 120
                // stores 90 again but still raises both notifications.
                if (this.Settings.Latitude != value)
                {
                    this.Settings.Latitude = CoerceValue(value, LatitudeMinValue, LatitudeMaxValue);
                    this.RaisePropertyChanged(() => this.Latitude);
                    this.OnLocationChanged();
                }
            }
        }

        public double Longitude
        {
            get { return this.Settings.Longitude; }
            set
            {
                if (this.Settings.Longitude != value)
                {
                    this.Settings.Longitude = CoerceValue(value, LongitudeMinValue, LongitudeMaxValue);
                    this.RaisePropertyChanged(() => this.Longitude);
                    this.OnLocationChanged();
                }
            }
        }

        public double Altitude
        {
            get { return this.Settings.Altitude; }
            set
            {
                if (this.Settings.Altitude != value)
                {
                    // Altitude has no range, so any double, negative included, is stored as given.
                    this.Settings.Altitude = value;
                    this.RaisePropertyChanged(() => this.Altitude);
                }
            }
        }

        public double Accuracy
        {
            get { return this.Settings.Accuracy; }
            set
            {
                if (this.Settings.Accuracy != value)
                {
                    // With double.MaxValue as the ceiling, only negatives are changed: -5 becomes
                    // 0.
                    this.Settings.Accuracy = CoerceValue(value, 0, double.MaxValue);
                    this.RaisePropertyChanged(() => this.Accuracy);
                }
            }
        }

        public double AltitudeAccuracy
        {
            get { return this.Settings.AltitudeAccuracy; }
            set
            {
                if (this.Settings.AltitudeAccuracy != value)
                {
                    this.Settings.AltitudeAccuracy = CoerceValue(value, 0, double.MaxValue);
                    this.RaisePropertyChanged(() => this.AltitudeAccuracy);
                }
            }
        }

        public double Speed
        {
            get { return this.Settings.Speed; }
            set
            {
                if (this.Settings.Speed != value)
                {
                    this.Settings.Speed = CoerceValue(value, 0, double.MaxValue);
                    this.RaisePropertyChanged(() => this.Speed);
                }
            }
        }

        public double Heading
        {
            get { return this.Settings.Heading; }
            set
            {
                if (this.Settings.Heading != value)
                {
                    this.Settings.Heading = CoerceValue(value, 0, HeadingMaxValue);
                    this.RaisePropertyChanged(() => this.Heading);
                    this.OnLocationChanged();
                }
            }
        }

        /// <summary>
        /// Virtual so derived view models can react to location changes; the handler is copied
        /// before the null check.
        /// </summary>
        protected virtual void OnLocationChanged()
        {
            var handler = this.LocationChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Checks the upper bound first, then the lower. With -180..180, 200 gives 180 and -200
        /// gives -180. A double NaN becomes minValue, since Double.CompareTo orders NaN below every
        /// number.
        /// </summary>
        private static T CoerceValue<T>(T value, T minValue, T maxValue) where T : IComparable
        {
            if (value.CompareTo(maxValue) > 0)
            {
                return maxValue;
            }

            if (value.CompareTo(minValue) < 0)
            {
                return minValue;
            }

            return value;
        }
    }
}
