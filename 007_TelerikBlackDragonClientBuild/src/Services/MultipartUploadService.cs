/*
 * Uploads a file to a server bucket in fixed-size chunks. It checks the size limit, opens the
 * upload with InitUpload, and sends chunks in batches of up to three concurrent tasks. It then
 * sends a SHA-512 hash of the whole file with CompleteUpload. Each chunk task reads its own slice
 * and posts it with a Content-Range header, retrying with exponential backoff when the error is
 * classed as transient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Microsoft.Practices.TransientFaultHandling;

using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Build.Services
{
    /// <summary>
    /// Provides logic for uploading large files by splitting the file on chunks and 
    /// sending them to the server in parallel batches.
    /// </summary>
    public class MultipartUploadService
    {
        /// <summary>
        /// 20971520 is 20 × 1024 × 1024 bytes, and each chunk task allocates a buffer of this size.
        /// </summary>
        private const int ChunkSize = 20971520; // ~20 MB
        private const int ParallelChunksCounts = 3;

        private readonly IHttpServiceContext httpServiceContext;
        private readonly IFileSystemHelper fileSystemHelper;

        public MultipartUploadService(IHttpServiceContext httpServiceContext, IFileSystemHelper fileSystemHelper)
        {
            this.httpServiceContext = httpServiceContext;
            this.fileSystemHelper = fileSystemHelper;
        }

        /// <summary>
        /// Split file in chunks. Chunks are send to server and the upload is completed with the file hash.
        /// </summary>
        /// <param name="filePath">File with path to be send.</param>
        /// <param name="bucketKey">Key of the upload on the server.</param>
        public async Task UploadFile(string filePath, string bucketKey)
        {
            var file = new FileInfo(filePath);
            var fileLength = file.Length;

            string errorMessage = string.Format("Cannot complete build. The size of your project exceeds the maximum allowed size of {0} bytes. Reduce the size of your project and try again.", 157286400);
            // 157286400 is 150 × 1024 × 1024 bytes, which is 7.5 chunks. The check runs before
            // InitUpload, so an oversize file never opens an upload.
            Argument.Assert(fileLength <= 157286400L, errorMessage);

            await this.GetExecutor().ExecuteAsync(contract => contract.InitUpload(bucketKey)).OnDefaultScheduler();

            var uploadChunkTasks = new List<Task>();
            long offset = 0;
            var iteration = 1;

            // Offsets advance as iteration × ChunkSize. A 50,000,000-byte file gives offsets 0,
            // 20971520 and 41943040, and the last chunk holds the remaining 8,056,960 bytes. An
            // empty file sends no chunks but still gets InitUpload and CompleteUpload.
            while (offset < fileLength)
            {
                uploadChunkTasks.Add(this.CreateUploadChunkTask(filePath, bucketKey, offset));

                // Waiting after every third task keeps at most three chunk buffers in flight. If
                // any task fails, the exception surfaces here and ends the upload before later
                // chunks start.
                if (uploadChunkTasks.Count == ParallelChunksCounts)
                {
                    await Task.WhenAll(uploadChunkTasks).OnDefaultScheduler();
                    uploadChunkTasks.Clear();
                }

                offset = iteration * ChunkSize;
                iteration++;
            }

            // Awaits the final partial batch, which may be empty, so CompleteUpload is only sent
            // after every chunk has succeeded.
            await Task.WhenAll(uploadChunkTasks).OnDefaultScheduler();

            // The hash is computed by reading the whole file again through the file system helper.
            var fileHash = ComputeHash(filePath);
            await this.GetExecutor().ExecuteAsync(contract => contract.CompleteUpload(bucketKey, fileHash)).OnDefaultScheduler();
        }

        private Task CreateUploadChunkTask(string filePath, string bucketKey, long offset)
        {
            return Task.Run(async () =>
            {
                // Each task opens its own read-only stream, so concurrent tasks do not share a
                // seek position.
                using (var fileStreamStrem = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var bytes = new byte[ChunkSize];
                    fileStreamStrem.Seek(offset, SeekOrigin.Begin);
                    var readedBytesCount = fileStreamStrem.Read(bytes, 0, ChunkSize);

                    // Content-Range is inclusive. The first chunk of a 50,000,000-byte file is
                    // bytes 0-20971519/50000000.
                    var contentRange = new ContentRangeHeaderValue(offset, offset + readedBytesCount - 1, fileStreamStrem.Length);

                    // The MemoryStream is built inside the lambda, so every retry attempt sends
                    // the chunk from its start.
                    Func<Task> requestFunction = () => this.RequestAndThrowOnExceptionAsync(contract => contract.UploadChunk(bucketKey, new MemoryStream(bytes, 0, readedBytesCount)), request => request.Content.Headers.ContentRange = contentRange);

                    // Allows up to five retries, with delays growing from 1 s toward a 60 s cap
                    // around a 500 ms delta. Only errors that TransientErrorDetectionStrategy
                    // accepts are retried.
                    var exponentialBackoffStrategy = new ExponentialBackoff(5, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(60), TimeSpan.FromMilliseconds(500));
                    var retryPolicy = new RetryPolicy<TransientErrorDetectionStrategy>(exponentialBackoffStrategy);

                    await retryPolicy.ExecuteAsync(requestFunction);
                }
            });
        }

        private async Task RequestAndThrowOnExceptionAsync(Action<IMultipartUploadServiceContract> serviceSetup, Action<System.Net.Http.HttpRequestMessage> requestSetup)
        {
            using (var responseMessage = await this.GetExecutor().RequestAsync(serviceSetup, requestSetup).OnDefaultScheduler())
            {
                // A non-success status is turned into a thrown exception so the retry policy can
                // classify it. The response is disposed when the using block exits.
                if (!responseMessage.IsSuccessStatusCode)
                {
                    var exception = await responseMessage.AsExceptionAsync().OnDefaultScheduler();
                    throw exception;
                }
            }
        }

        private string ComputeHash(string path)
        {
            using (Stream fileStream = this.fileSystemHelper.OpenFile(path))
            {
                return HashHelper.ComputeSHA512Hash(fileStream);
            }
        }

        private IOperationExecutor<IMultipartUploadServiceContract> GetExecutor()
        {
            // A new executor is requested from the context on each call rather than kept in a
            // field.
            return this.httpServiceContext.GetExecutor<IMultipartUploadServiceContract>();
        }
    }
}
