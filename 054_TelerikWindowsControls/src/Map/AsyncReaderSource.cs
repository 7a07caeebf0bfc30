using System;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <exclude />
    /// <excludeapi />
    public class AsyncReaderSource : Freezable
    {
        /// <summary>
        /// Identifies the <see cref="DataSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(Uri), typeof(AsyncReaderSource), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="Source"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(AsyncReaderSource), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="ZIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZIndexProperty =
            DependencyProperty.Register("ZIndex", typeof(int), typeof(AsyncReaderSource), new PropertyMetadata(int.MinValue));

        /// <summary>
        /// Gets or sets the data source uri (different than the source uri).
        /// </summary>
        public Uri DataSource
        {
            get { return (Uri)this.GetValue(AsyncReaderSource.DataSourceProperty); }
            set { this.SetValue(AsyncReaderSource.DataSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the source uri.
        /// </summary>
        public Uri Source
        {
            get { return (Uri)this.GetValue(AsyncReaderSource.SourceProperty); }
            set { this.SetValue(AsyncReaderSource.SourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the zIndex. The ZIndex of this specific source will take priority over the ZIndex and UseZIndex of the AsyncFileReaderBase.
        /// </summary>
        public int ZIndex
        {
            get { return (int)this.GetValue(AsyncReaderSource.ZIndexProperty); }
            set { this.SetValue(AsyncReaderSource.ZIndexProperty, value); }
        }

        /// <summary>
        /// Creates a new instance with the same source, data source and zIndex.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Copies only the three properties; any other state is not carried into the clone.
            return new AsyncReaderSource
            {
                Source = this.Source,
                DataSource = this.DataSource,
                ZIndex = this.ZIndex,
            };
        }
    }
}
