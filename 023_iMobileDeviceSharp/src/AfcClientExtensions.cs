using System.ComponentModel;
using iMobileDeviceSharp.Afc;
using System;
using System.IO;
using System.Threading.Tasks;

[EditorBrowsable(state: EditorBrowsableState.Never)]
public static class AfcClientExtensions
{
    /// <summary>
    /// Asynchronously checks if the specified path exists on the target device.
    /// </summary>
    /// <param name="client">Afc client initialized with a proper handle.</param>
    /// <param name="path">Absolute path located on the target device.</param>
    /// <returns>True if the path exists, false otherwise.</returns>
    public static async Task<bool> PathExistsAsync(this AfcClient client, string path)
    {
        // A missing path is reported as an ObjectNotFound status, which maps to false.
        try
        {
            var stat = await client.GetFileInfoAsync(path).ConfigureAwait(continueOnCapturedContext: false);
            return stat != null;
        }
        catch (AfcException e) when (e.ErrorCode == AfcErrorCode.ObjectNotFound)
        {
            return false;
        }
    }

    /// <summary>
    /// Asynchronously reads the specified file from the target device.
    /// </summary>
    /// <param name="client">Afc client initialized with a proper handle.</param>
    /// <param name="path">Abosulte path located on the target device.</param>
    /// <returns>A <see cref="MemoryStream"/> that as its contents simulates the contents of the requested file.</returns>
    public async static Task<MemoryStream> ReadFileAsync(this AfcClient client, string path)
    {
        // The returned stream is cast to AfcStream below, so OpenFileAsync has to hand back that
        // type.
        Stream file = await client.OpenFileAsync(path, FileAccess.Read).ConfigureAwait(continueOnCapturedContext: false);

        //Capture the file into a memory buffer:
        MemoryStream finalBuffer = new MemoryStream(4096);

        //Don't read more than 4096 bytes at once pretty please
        int readLen = 4096;
        AfcStream stream = (AfcStream)file;
        byte[] buffer = new byte[readLen];
        int read;

        //Read as long as there's anything left to read on the stream
        while ((read = stream.Read(buffer, 0, readLen)) > 0)
        {
            //Write whatever we've read into the buffer
            finalBuffer.Write(buffer, 0, read);
        }

        //Flush
        stream.Close();

        // The returned stream is positioned at its end, so callers must seek to 0 before reading
        // it.
        return finalBuffer;
    }

    /// <summary>
    /// Asynchronously writes to the specified file on the target device.
    /// </summary>
    /// <param name="client">Afc client initialized with a proper handle.</param>
    /// <param name="path">Absolute path located on the target device.</param>
    /// <param name="file">The contents of the file that will be written to the target device.</param>
    public static async Task WriteFileAsync(this AfcClient client, string path, Stream file)
    {
        // Copies the source in 4096-byte chunks from its current position to its end.
        var stream = (AfcStream)await client.OpenFileAsync(path, FileAccess.Write).ConfigureAwait(continueOnCapturedContext: false);
        byte[] bytes = new byte[4096];
        int read;

        while ((read = file.Read(bytes, 0, 4096)) > 0)
        {
            stream.Write(bytes, 0, read);
        }

        // Waits one second before closing the device file.
        await Task.Delay(1000);
        stream.Close();
    }
}
