namespace QRClassLibrary.Modes
{
    /// <summary>
    /// The data mode of a QR symbol. Byte comes first, so a control with no mode set encodes any text.
    /// </summary>
    public enum CodeMode
    {
        Byte,
        Alphanumeric,
        Numeric
    }

    /// <summary>
    /// The error correction level of a QR symbol; Unknown means not chosen yet.
    /// </summary>
    public enum ErrorCorrectionLevel
    {
        Unknown,
        L,
        M,
        Q,
        H
    }

    /// <summary>
    /// The extended channel (character set) of a QR symbol; None writes no ECI header.
    /// </summary>
    public enum ECIMode
    {
        None,
        CP437,
        ISO8859_1,
        ISO8859_2,
        ISO8859_3,
        ISO8859_4,
        ISO8859_5,
        ISO8859_6,
        ISO8859_7,
        ISO8859_8,
        ISO8859_9,
        ISO8859_11,
        ISO8859_13,
        ISO8859_15,
        Windows1250,
        Windows1251,
        Windows1252,
        Windows1256,
        ISO646US
    }

    /// <summary>
    /// The FNC1 mode of a QR symbol (GS1 or industry application data).
    /// </summary>
    public enum FNC1Mode
    {
        None,
        FirstPosition,
        SecondPosition
    }
}
