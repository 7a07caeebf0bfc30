namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A source of map imagery (tiles or a single image) that a provider shows.
    /// </summary>
    public interface IMapSource
    {
        /// <summary>Raised when the source is ready to show.</summary>
        event EventHandler InitializeCompleted;

        /// <summary>Raised when the source could not be made ready.</summary>
        event EventHandler<InitializationFaultEventArgs> InitializationFaulted;

        /// <summary>Gets the id the provider keeps the source under.</summary>
        string UniqueId { get; }

        /// <summary>Gets or sets the culture of the imagery (labels).</summary>
        CultureInfo Culture { get; set; }

        /// <summary>Gets or sets the opacity the imagery is drawn with.</summary>
        double Opacity { get; set; }

        /// <summary>Gets or sets the storage tiles are cached in.</summary>
        ICacheStorage CacheStorage { get; set; }

        /// <summary>Gets or sets a value indicating whether tiles are cached in <see cref="CacheStorage"/>.</summary>
        bool IsTileCachingEnabled { get; set; }

        /// <summary>Prepares the source; raises <see cref="InitializeCompleted"/> when it is ready.</summary>
        void Initialize();
    }
}
