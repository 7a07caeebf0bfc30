using System;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Defines a geocode provider.
    /// </summary>
    public abstract class GeocodeProviderBase : IGeocodeProvider
    {
        /// <summary>
        /// Occurs when the geocode request is completed.
        /// </summary>
        public event EventHandler<GeocodeCompletedEventArgs> GeocodeCompleted;

        public RadMap MapControl
        {
            get;
            set;
        }

        /// <summary>
        /// Executes a forward geocode request asynchronously.
        /// </summary>
        /// <param name="request">The request.</param>
        public virtual void GeocodeAsync(GeocodeRequest request)
        {
        }

        /// <summary>
        /// Executes a reverse geocode request asynchronously.
        /// </summary>
        /// <param name="request">The request.</param>
        public virtual void ReverseGeocodeAsync(ReverseGeocodeRequest request)
        {
        }

        /// <summary>
        /// Derived providers call this when a request finishes. The handler list is copied first,
        /// so an unsubscribe between the null check and the call cannot cause a
        /// NullReferenceException.
        /// </summary>
        protected void OnGeocodeCompleted(GeocodeResponse response)
        {
            // copy the event first for thread safety
            EventHandler<GeocodeCompletedEventArgs> geocodeCompleted = GeocodeCompleted;
            if (geocodeCompleted != null)
            {
                // Event args are built only when a handler is attached. Handlers run on whatever
                // thread the derived class calls from.
                GeocodeCompletedEventArgs eventArgs = new GeocodeCompletedEventArgs()
                {
                    Response = response
                };

                geocodeCompleted(this, eventArgs);
            }
        }
    }
}
