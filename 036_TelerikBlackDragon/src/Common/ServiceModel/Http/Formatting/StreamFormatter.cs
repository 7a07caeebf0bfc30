namespace Telerik.BlackDragon.Common.ServiceModel.Http.Formatting
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    public class StreamFormatter : MediaTypeFormatter
    {
        public static readonly MediaTypeHeaderValue MediaType = new MediaTypeHeaderValue("application/octet-stream");
        public static readonly MediaTypeHeaderValue MediaTypeZip = new MediaTypeHeaderValue("application/zip");

        public StreamFormatter()
        {
            this.SupportedMediaTypes.Add(StreamFormatter.MediaType);
            this.SupportedMediaTypes.Add(StreamFormatter.MediaTypeZip);

            this.MediaTypeMappings.Add(new StreamMediaTypeMapping());
        }

        public override bool CanReadType(Type type)
        {
            // Matches only the exact type Stream, so a request for MemoryStream or FileStream is
            // not read by this formatter.
            return type == typeof(Stream);
        }

        public override Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            // The body is not read here. The caller reads it from the wrapper as the data arrives.
            var deferredStream = new DeferredDisposeStream(readStream);
            return Task.FromResult<object>(deferredStream);
        }

        public override bool CanWriteType(Type type)
        {
            return type == typeof(Stream);
        }

        public override async Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, TransportContext transportContext)
        {
            var streamToWrite = (Stream)value;
            // Rewinds a stream that was just written to. For example, a MemoryStream left at
            // Position 512 would otherwise copy only what comes after byte 512.
            if (streamToWrite.CanSeek && streamToWrite.Position != 0)
            {
                streamToWrite.Seek(0, SeekOrigin.Begin);
            }

            // The stream passed in is disposed after copying, so callers must not use it
            // afterwards.
            using (var stream = streamToWrite)
            {
                await stream.CopyToAsync(writeStream);
            }
        }

        /// <summary>
        /// A read-only, forward-only view of the response stream whose close is reported through
        /// DisposeRequested instead of being carried out.
        /// </summary>
        private class DeferredDisposeStream : Stream, IDeferredDispose
        {
            private readonly Stream readStream;

            internal DeferredDisposeStream(Stream readStream)
            {
                this.readStream = readStream;
            }

            public event EventHandler DisposeRequested;

            public override bool CanRead
            {
                get { return true; }
            }

            /// <summary>
            /// Because CanSeek is false, Length, Position and Seek all throw, as callers of a
            /// non-seekable stream expect.
            /// </summary>
            public override bool CanSeek
            {
                get { return false; }
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            public override long Length
            {
                get { throw new NotSupportedException(); }
            }

            public override long Position
            {
                get { throw new NotSupportedException(); }
                set { throw new NotSupportedException(); }
            }
            public override void Flush()
            {
                throw new NotSupportedException();
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Reads go straight to the wrapped stream, both synchronously and through BeginRead
            /// and EndRead.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                return this.readStream.Read(buffer, offset, count);
            }

            public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
            {
                return this.readStream.BeginRead(buffer, offset, count, callback, state);
            }

            public override int EndRead(IAsyncResult asyncResult)
            {
                return this.readStream.EndRead(asyncResult);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Stream.Dispose calls Close, so both a using block and an explicit Close end here.
            /// The wrapped stream is never closed by this class, only by whoever handles
            /// DisposeRequested.
            /// </summary>
            public override void Close()
            {
                // Copying the delegate to a local keeps the null check and the call on the same
                // instance, even if a handler is removed in between.
                var handler = this.DisposeRequested;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        private class StreamMediaTypeMapping : MediaTypeMapping
        {
            public StreamMediaTypeMapping()
                : base(new MediaTypeHeaderValue("application/octet-stream"))
            {
            }

            public override double TryMatchMediaType(HttpRequestMessage request)
            {
                // for getting the whole file in the web browser
                if (request.Headers.Accept.Count == 0 || request.Headers.Accept.Any(mt => mt.MediaType.Equals("*/*", StringComparison.Ordinal)))
                {
                    return 1.0;
                }

                return 0.0;
            }
        }
    }
}
