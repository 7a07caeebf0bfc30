/*
 * Holds an upload size threshold of 204800 bytes, which is 200 times 1024.
 */
namespace Telerik.BlackDragon.Client
{
    public static class UploadContants
    {
        /// <summary>
        /// 200 KB
        /// </summary>
        public const long MaxUploadSizeWithoutProgress = 204800;
    } 
}
