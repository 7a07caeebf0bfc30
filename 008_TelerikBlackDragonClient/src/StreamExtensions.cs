/*
 * Provides stream helpers. CopyToAsync copies in 4096-byte chunks and reports the running byte
 * total after each write. ToMemoryStream copies a stream into a new MemoryStream and rewinds it so
 * it can be read immediately. Rewind seeks to the start and returns the same stream, keeping its
 * static type for chaining.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class StreamExtensions
{
    public static async Task CopyToAsync(this Stream source, Stream destination, IProgress<long> progress, CancellationToken cancellationToken)
    {
        var buffer = new Byte[4096];
        var totalBytesCopied = 0L;

        while (true)
        {
            var bytesRead = await source
                .ReadAsync(buffer, 0, buffer.Length, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);

            // A read of zero bytes means the end of the stream.
            if (bytesRead <= 0)
            {
                break;
            }

            await destination
                .WriteAsync(buffer, 0, bytesRead, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);

            totalBytesCopied += bytesRead;
            // progress is used without a null check, so callers must supply one. A 10000-byte
            // source reports 4096, then 8192, then 10000.
            progress.Report(totalBytesCopied);
        }
    }

    public static MemoryStream ToMemoryStream(this Stream source)
    {
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }

        var destination = new MemoryStream();
        // Copies from the source's current position, not from its start.
        source.CopyTo(destination);

        destination.Rewind();

        return destination;
    }

    /// <summary>
    /// Because the method is generic, calling it on a MemoryStream returns a MemoryStream, which
    /// lets ToMemoryStream return the result directly.
    /// </summary>
    public static T Rewind<T>(this T stream) where T : Stream
    {
        if (!stream.CanSeek)
        {
            // Non-seekable streams such as network streams cannot be rewound and throw here.
            throw new InvalidOperationException();
        }

        stream.Seek(0, SeekOrigin.Begin);

        return stream;
    }
}
