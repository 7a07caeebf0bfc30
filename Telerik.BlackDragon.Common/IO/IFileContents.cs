namespace Telerik.BlackDragon.Common.IO
{
    using System.IO;

    /// <summary>
    /// The contents of a file, wherever they are kept; each call to OpenRead gives a new stream from the start.
    /// </summary>
    public interface IFileContents
    {
        long Size { get; }

        Stream OpenRead();
    }
}
