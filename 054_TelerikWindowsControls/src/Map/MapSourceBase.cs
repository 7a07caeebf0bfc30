namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Globalization;
    using System.Windows;

    /// <summary>
    /// What the tiled and the image sources share: the id (the type's full name unless set), the
    /// culture, opacity, cache and the initialization events.
    /// </summary>
    public abstract class MapSourceBase : DependencyObject, IMapSource
    {
        private string uniqueId;

        protected MapSourceBase()
        {
            this.Culture = CultureInfo.CurrentUICulture;
            this.Opacity = 1;
        }

        public event EventHandler InitializeCompleted;

        public event EventHandler<InitializationFaultEventArgs> InitializationFaulted;

        public string UniqueId
        {
            get { return this.uniqueId ?? this.GetType().FullName; }
            set { this.uniqueId = value; }
        }

        public CultureInfo Culture { get; set; }

        public double Opacity { get; set; }

        public ICacheStorage CacheStorage { get; set; }

        public bool IsTileCachingEnabled { get; set; }

        /// <summary>Prepares the source; by default it is ready at once.</summary>
        public virtual void Initialize()
        {
            this.RaiseInitializeCompleted();
        }

        protected void RaiseInitializeCompleted()
        {
            EventHandler handler = this.InitializeCompleted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void RaiseInitializationFaulted(string id, Exception error)
        {
            EventHandler<InitializationFaultEventArgs> handler = this.InitializationFaulted;
            if (handler != null)
            {
                handler(this, new InitializationFaultEventArgs(id, error));
            }
        }
    }
}
