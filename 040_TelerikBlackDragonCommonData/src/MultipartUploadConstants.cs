/*
 * Size limits in bytes for single and chunked uploads.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public static class MultipartUploadConstants
    {
        public const int ChunkMinSize = 5 * 1024 * 1024; // 5 MB
        public const int ChunkMaxSize = 4 * ChunkMinSize; // 20 MB
        public const int DefaultUploadMaxSize = 1024 * 1024 * 50; // 50 MB
        /// <summary>
        /// 30 × 5,242,880 = 157,286,400 bytes, still within int range.
        /// </summary>
        public const int ChunkUploadMaxSize = 30 * ChunkMinSize; // 150 MB
    }
}
