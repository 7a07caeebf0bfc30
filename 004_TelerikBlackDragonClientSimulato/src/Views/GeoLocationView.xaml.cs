/*
 * A map view that keeps the view model's coordinates and a web-browser map in step in both
 * directions. Once imports are satisfied, it subscribes to the model's LocationChanged event and
 * asks the geolocation service for a map control that calls SetLocation when a point is chosen on
 * the map. Map picks write into the model under a flag, so the change event they raise is not
 * echoed back to the map. Other model changes move the map and run an UpdateMarker script. Imports
 * must be satisfied before Loaded, because Loaded places the created control.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.Services;
using System.Windows.Controls;
using System.Globalization;
using Ookii.Dialogs.Wpf;
using System.Windows;
using Telerik.BlackDragon.Client.Simulator.ViewModels;
using XDMessaging;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Simulator.Views
{
    [Export]
    public partial class GeoLocationView : UserControl, IPartImportsSatisfiedNotification
    {
        private IWebBrowser webControl;
        /// <summary>
        /// True only while SetLocation writes into the model, to block the update from returning to
        /// the map.
        /// </summary>
        private bool isUpdatingViewModel = false;

        [Import]
        public IGeoLocationService GeoLocationService
        {
            get;
            set;
        }

        [Import]
        internal GeoLocationViewModel GeoLocationSimulatorViewModel
        {
            get
            {
                return (GeoLocationViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public GeoLocationView()
        {
            this.InitializeComponent();

            this.Loaded += this.GeoLocationViewLoaded;
        }

        public void OnImportsSatisfied()
        {
            this.GeoLocationSimulatorViewModel.LocationChanged += this.OnLocationChanged;
            this.webControl = this.GeoLocationService.CreateGeoLocationControl(this.SetLocation);
        }

        private void SetLocation(double latitude, double longitude)
        {
            // Invoke blocks until the UI thread has run this, so the callback may come from
            // another thread.
            this.Dispatcher.Invoke(() =>
            {
                this.isUpdatingViewModel = true;
                this.GeoLocationSimulatorViewModel.Latitude = latitude;
                this.GeoLocationSimulatorViewModel.Longitude = longitude;
                this.isUpdatingViewModel = false;
            });
        }

        private void OnLocationChanged(object sender, EventArgs e)
        {
            if (this.isUpdatingViewModel)
            {
                return;
            }

            this.UpdateMapLocationAndHeading();
            // Invariant culture keeps '.' as the decimal point. For example, 42.5 and 23.3 give
            // "UpdateMarker(42.5,23.3);".
            var script = string.Format(CultureInfo.InvariantCulture, "UpdateMarker({0},{1});", GeoLocationSimulatorViewModel.Latitude, GeoLocationSimulatorViewModel.Longitude);
            this.webControl.ExecuteScript(script);
        }

        private void GeoLocationViewLoaded(object sender, RoutedEventArgs e)
        {
            // The service's control exposes its WPF element as an object, and this cast requires
            // that it be a UIElement.
            this.MapContainer.Child = (UIElement)this.webControl.Element;
            this.UpdateMapLocationAndHeading();
        }

        private void UpdateMapLocationAndHeading()
        {
            // Heading is passed along with the position.
            this.GeoLocationService.UpdateMapLocationAndHeading(this.GeoLocationSimulatorViewModel.Latitude, this.GeoLocationSimulatorViewModel.Longitude, this.GeoLocationSimulatorViewModel.Heading);
        }
    }
}
