using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a column that displays images in the <see cref="RadGridView"/> control. 
    /// The data can represent the images in binary format.
    /// </summary>
    public class GridViewImageColumn : GridViewBoundColumnBase
    {
        /// <summary>
        /// Identifies the <see cref="ImageHeight"/> property.
        /// </summary>
        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(GridViewImageColumn), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identifies the <see cref="ImageWidth"/> property.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(GridViewImageColumn), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identifies the <see cref="ImageStretch"/> property.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty =
            DependencyProperty.Register("ImageStretch", typeof(Stretch), typeof(GridViewImageColumn), new PropertyMetadata(Stretch.Uniform));
        
        /// <summary>
        /// Gets or sets the height of the image cell element.
        /// </summary>
        /// <value>The height of the image cell element.</value>
        public double ImageHeight
        {
            get
            {
                return (double)this.GetValue(ImageHeightProperty);
            }
            set
            {
                this.SetValue(ImageHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the image cell element.
        /// </summary>
        /// <value>The width of the image cell element.</value>
        public double ImageWidth
        {
            get
            {
                return (double)this.GetValue(ImageWidthProperty);
            }
            set
            {
                this.SetValue(ImageWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the stretch of the image.
        /// </summary>
        /// <value>The stretch of the image.</value>
        /// <remarks>The stretch is the way in which the image is fitted in the specified area.</remarks>
        public Stretch ImageStretch
        {
            get
            {
                return (Stretch)this.GetValue(ImageStretchProperty);
            }
            set
            {
                this.SetValue(ImageStretchProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the absolute URL to the error image.
        /// </summary>
        /// <value>The error image source.</value>
        public Uri ErrorImageSource { get; set; }

        /// <inheritdoc />
        public override bool CanSort()
        {
            // Sorting is possible only when SortMemberPath is set, since image data has no natural
            // order.
            return !string.IsNullOrEmpty(this.SortMemberPath);
        }

        /// <inheritdoc />
        public override bool CanEdit(object item)
        {
            return false;
        }

        /// <inheritdoc />
        public override void CopyPropertiesFrom(GridViewColumn source)
        {
            base.CopyPropertiesFrom(source);

            GridViewImageColumn sourceColumn = source as GridViewImageColumn;

            if (sourceColumn != null)
            {
                this.ImageWidth = sourceColumn.ImageWidth;
                this.ImageHeight = sourceColumn.ImageHeight;
                this.ImageStretch = sourceColumn.ImageStretch;

                this.ErrorImageSource = sourceColumn.ErrorImageSource;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Generates a cell content for specific dataItem
        /// </summary>
        /// <param name="cell">Cell that will be populated.</param>
        /// <param name="dataItem">The source of the content.</param>
        /// <returns>UI element.</returns>
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            if (cell != null)
            {
                // An Image already in the cell is reused; only a new one gets the ImageFailed
                // handler, so a reused image is never subscribed twice.
                var editor = cell.Content as Image;

                if (editor == null)
                {
                    editor = new Image();

                    editor.ImageFailed += this.Image_ImageFailed;
                }

                // Size and stretch are bound to the column, so changing these properties updates
                // existing cells. NaN, the default for width and height, leaves the image to size
                // itself.
                editor.SetBinding(FrameworkElement.WidthProperty, new Binding("ImageWidth") { Source = this });
                editor.SetBinding(FrameworkElement.HeightProperty, new Binding("ImageHeight") { Source = this });
                editor.SetBinding(Image.StretchProperty, new Binding("ImageStretch") { Source = this });

                if (this.DataMemberBinding != null)
                {
                    // Dynamic items are read through GetCellContent and bound as a fixed source,
                    // because a path binding cannot resolve their members.
                    if (this.ItemType != null && this.ItemType.IsDynamic())
                    {
                        editor.SetBinding(Image.SourceProperty, new Binding
                        {
                            Source = this.GetCellContent(dataItem)
                        });
                    }
                    else
                    {
                        editor.SetBinding(Image.SourceProperty, this.DataMemberBinding);
                    }
                }

                return editor.RemoveErrorTemplate();
            }

            // Without a cell, no Image is built and the base element is returned.
            return base.CreateCellElement(cell, dataItem);
        }

        /// <inheritdoc />
        protected override void OnDataMemberBindingChanged()
        {
            base.OnDataMemberBindingChanged();

            // Raw image data needs conversion before it can serve as an Image source, so
            // BinaryImageConverter is added unless a converter is already set. It is attached to
            // the shared binding object itself.
            if (this.DataMemberBinding != null && this.DataMemberBinding.Converter == null)
            {
                this.DataMemberBinding.Converter = new BinaryImageConverter();
            }
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            Image castedSender = sender as Image;

            // Without an ErrorImageSource, a failed image simply stays blank.
            if (castedSender != null && this.ErrorImageSource != null)
            {
                castedSender.Source = new BitmapImage(this.ErrorImageSource);
            }
        }
    }
}
