using System;
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides abstract class for all Extended Data markers on the map.
    /// </summary>
    public abstract class ExtendedDataProvider : IExtendedData, INotifyPropertyChanged
    {
        /// <summary>
        /// Until a location is assigned the marker holds Location.Empty, not a real position.
        /// </summary>
        private Location location = Location.Empty;
        /// <summary>
        /// The layer is held through a weak reference, so a marker does not keep its layer alive.
        /// </summary>
        private WeakReference visualizationLayer;
        private int verticalOrder;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Gets or sets value of ExtendedData object that contains additional user-defined data.
        /// </summary>
        public ExtendedData ExtendedData { get; set; }

        /// <summary>
        /// Gets or sets VisualizationLayer that contains current item.
        /// </summary>
        public VisualizationLayer Layer
        {
            get
            {
                if (this.visualizationLayer != null && this.visualizationLayer.IsAlive)
                {
                    // The layer can be collected between the IsAlive check and reading Target; the
                    // 'as' cast then gives null, the same result as a dead reference.
                    return this.visualizationLayer.Target as VisualizationLayer;
                }
                return null;
            }

            set
            {
                // Setting null drops the reference entirely instead of wrapping null.
                this.visualizationLayer = value != null ? new WeakReference(value) : null;
            }
        }

        /// <summary>
        /// Gets or sets Location for the marker.
        /// </summary>
        /// <remarks>Data marker would be shown at this location on Map.</remarks>
        public Location Location
        {
            get
            {
                return this.location;
            }
            set
            {
                // The new value is stored before Arrange runs, so Arrange sees the updated
                // location. Assigning an equal value does neither the arrange nor the
                // notification.
                Location oldValue = this.location;
                this.location = value;
                if (oldValue != value)
                {
                    this.Arrange();
                    this.OnPropertyChanged("Location");
                }
            }
        }

        /// <summary>
        /// Gets or sets format string for obtaining tooltip content from marker's data item.
        /// </summary>
        /// <remarks>
        /// This format string should contain argument in curly brackets e.g. {0:n2}.
        /// Data item formatted value is used as tooltip content.
        /// </remarks>
        public string ToolTipFormat { get; set; }

        /// <summary>
        /// Gets or sets custom tooltip content model.
        /// The ContentTemplate return value would be set as Content of MapShape tooltip.
        /// </summary>
        /// <remarks>
        /// Data item could be accessed through DataContext.
        /// </remarks>
        public DataTemplate ToolTipTemplate { get; set; }

        /// <summary>
        /// Gets or sets custom shape of tooltips for the markers.
        /// </summary>
        public Style ToolTipStyle { get; set; }

        /// <summary>
        /// Gets or sets the value that determines which MapShape would
        /// be visible in case two or more MapShapes overlap.
        /// </summary>
        /// <remarks>Higher ZIndex indicates the marker would be visible (on the top).</remarks>
        public int ZIndex
        {
            get
            {
                return this.verticalOrder;
            }
            set
            {
                // The order is the same as in Location: store first, then arrange, then notify,
                // and only when the value really changes.
                int oldValue = this.verticalOrder;
                this.verticalOrder = value;
                if (oldValue != value)
                {
                    this.Arrange();
                    this.OnPropertyChanged("ZIndex");
                }
            }
        }

        /// <summary>
        /// Arranges current ExtendedDataProvider instance.
        /// </summary>
        protected abstract void Arrange();

        /// <summary>
        /// Raises PropertyChanged event, communicating changed property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // This reads the event field twice. A handler removed on another thread between the
            // check and the call can leave the field null when it is invoked.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
