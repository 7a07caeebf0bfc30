using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader;

namespace Telerik.Windows.Controls.Barcode {
    /// <summary>
    /// Provides functionality for the decoding of barcodes in a bitmap image.
    /// </summary>
    public class BarcodeDecoder {
        private BitmapSource imageSource;

        private BarcodeType decodedCodeType;

        private ScannerOrientation orientation;

        public BarcodeDecoder() {
        }

        /// <summary>
        /// Fires when the decoding is finished.
        /// </summary>
        public event EventHandler<DecodingEventArgs> DecodingComplete;

        /// <summary>
        /// Gets or sets the bitmap image stream to decode.
        /// </summary>
        [Description("Gets or sets the ImageStream")]
        public BitmapSource ImageSource {
            get {
                return this.imageSource;
            }

            set {
                this.imageSource = value;
            }
        }

        /// <summary>
        /// Gets the decoded code type.
        /// </summary>
        public BarcodeType CodeType {
            get {
                return this.decodedCodeType;
            }

            set {
                this.decodedCodeType = value;
            }
        }

        /// <summary>
        /// Gets or sets the orientation in which the barcode will be scanned.
        /// </summary>
        public ScannerOrientation Orientation {
            get {
                return this.orientation;
            }

            set {
                this.orientation = value;
            }
        }

        /// <summary>
        /// Starts the decoding sequence.
        /// </summary>
        [Description("Starts the decoding sequence")]
        public void StartDecoding() {
            // The 1D result is taken first, and its match score becomes the level the 2D result
            // has to beat.
            Decoder1D decode1D = new Decoder1D(this.ImageSource);
            string data = string.Empty;
            BarcodeType type = BarcodeType.None;
            string error = string.Empty;
            double closestMatch = 0;

            // A new object is never null, so this block always runs.
            if (decode1D != null) {
                closestMatch = decode1D.ClosestMatch;

                if (!string.IsNullOrEmpty(decode1D.DecodedString)) {
                    data = decode1D.DecodedString;
                    type = decode1D.CodeType;
                    error = string.Empty;
                } else {
                    data = string.Empty;
                    type = BarcodeType.None;
                    // This error message remains unless the 2D decoder beats it below.
                    error = "Symbology not found!";
                }
            }

            Decoder2D decode2D = new Decoder2D(this.ImageSource);

            // The 2D result replaces the 1D one only when its match score is strictly higher, so a
            // tie keeps the 1D result.
            if (decode2D != null && !string.IsNullOrEmpty(decode2D.DecodedString) && decode2D.ClosestMatch > closestMatch) {
                data = decode2D.DecodedString;
                // Any winning 2D decode is always reported as QR.
                type = BarcodeType.QR;
                error = string.Empty;
            }

            DecodingEventArgs arguments = new DecodingEventArgs(type, data, error);

            // The handler is copied to a local first, so an unsubscription between the null check
            // and the call cannot leave a null delegate.
            EventHandler<DecodingEventArgs> handler = this.DecodingComplete;

            if (handler != null) {
                // The event is raised synchronously on the calling thread, after both decoders
                // have finished.
                handler(this, arguments);
            }
        }
    }
}
