using System;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// The symbology a barcode reader recognized.
    /// </summary>
    public enum BarcodeType
    {
        None,
        Code11,
        Code128,
        Code25Interleaved,
        Code25Standard,
        Code39,
        Code93,
        CodeMSI,
        Codebar,
        EAN13,
        EAN8,
        UPCA,
        UPCE,
        UPCSupplement2,
        UPCSupplement5,
        QR
    }

    /// <summary>
    /// The direction in which a barcode reader scans the image.
    /// </summary>
    public enum ScannerOrientation
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// The check digit algorithm of an MSI barcode.
    /// </summary>
    public enum CheckMSI
    {
        Modulo10,
        Modulo11,
        Modulo1010,
        Modulo1110
    }

    /// <summary>
    /// Carries the result of a barcode decoding.
    /// </summary>
    public class DecodingEventArgs : EventArgs
    {
        public DecodingEventArgs(BarcodeType codeType, string result, string errorMessage)
        {
            this.CodeType = codeType;
            this.Result = result;
            this.ErrorMessage = errorMessage;
        }

        public BarcodeType CodeType { get; private set; }

        public string Result { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}

namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader
{
    /// <summary>
    /// The color of a module read from an image.
    /// </summary>
    public enum ModuleColor
    {
        Light,
        Dark
    }
}

namespace Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader
{
    /// <summary>
    /// How the rows of a placed segment overlap the rows of a new segment.
    /// </summary>
    internal enum InterceptionType
    {
        NoInterception,
        Equal,
        LocalExceed,
        ExceedLocal,
        ContainedInSegment,
        ExceedSegment
    }
}
