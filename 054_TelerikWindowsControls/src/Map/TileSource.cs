using System.IO;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a wrapper around the raw image data of a tile.
    /// </summary>
    internal class TileSource
    {
        private byte[] body;
        private BitmapImage bitmapImage;
        private bool error;

        /// <summary>
        /// Initializes a new instance of the <see cref="TileSource"/> class.
        /// </summary>
        /// <param name="tileId">The tile identifier provided for the current tile.</param>
        /// <param name="imageBody">The raw byte data of the current tile image.</param>
        public TileSource(TileId tileId, byte[] imageBody)
        {
            this.TileId = tileId;
            this.body = imageBody;
        }

        /// <summary>
        /// Gets the bitmap image for this tile.
        /// </summary>
        /// <value>The bitmap image.</value>
        public BitmapImage Bitmap
        {
            get
            {
                // The bitmap is built lazily on first read and then cached. Once decoding has
                // failed, later reads return null without retrying, until Dispose or a new
                // instance.
                if (this.bitmapImage == null && !this.error)
                {
                    this.bitmapImage = this.CreateBitmap();
                }

                return this.bitmapImage;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is used.
        /// </summary>
        /// <value><c>true</c> if this instance is used; otherwise, <c>false</c>.</value>
        public bool IsUsed { get; set; }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <value>The size of the current tile.</value>
        public int Size
        {
            get
            {
                // Zero once Dispose has dropped the raw bytes, so a disposed tile counts as empty.
                int size = 0;
                if (this.body != null)
                {
                    size = this.body.Length;
                }

                return size;
            }
        }

        /// <summary>
        /// Gets the tile id.
        /// </summary>
        /// <value>The tile id.</value>
        public TileId TileId { get; private set; }

        /// <summary>
        /// Clears the bitmap associated with this instance.
        /// </summary>
        public void ClearBitmap()
        {
            // Only the decoded image is dropped; the raw bytes stay, so the next read of Bitmap
            // decodes again. The error flag is not reset.
            this.bitmapImage = null;
        }

        /// <summary>
        /// Disposes all resources associated with the current tile.
        /// </summary>
        public void Dispose()
        {
            // After this both Bitmap and Size act as empty: Bitmap returns null and Size returns
            // 0.
            this.bitmapImage = null;
            this.body = null;
        }

        private BitmapImage CreateBitmap()
        {
            BitmapImage image = null;
            if (this.body != null)
            {
                // The stream is read-only over the tile bytes and is disposed when this block
                // ends. That works here because EndInit and Freeze run inside the block.
                using (Stream stream = new MemoryStream(this.body, false))
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.None;
                    image.StreamSource = stream;
                    // Caching on load decodes the pixels at EndInit, so the image keeps its own copy.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    try
                    {
                        image.EndInit();
                        // Freezing makes the image read-only, so it can be handed across threads.
                        image.Freeze();
                    }
                    catch
                    {
                        // Any decoding failure is swallowed here and remembered, so the Bitmap
                        // getter stops retrying.
                        this.error = true;
                        image = null;
                    }
                }
            }

            return image;
        }
    }
}
