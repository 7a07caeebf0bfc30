/*
 * Image file extension strings without a leading dot; the nine-patch value includes the png
 * extension.
 */
namespace Telerik.BlackDragon.Common.Data.ImageService
{
    public class ImageExtensionConstants
    {
        public const string Png = "png";

        public const string Jpeg = "jpeg";

        public const string Jpg = "jpg";

        public const string NinePatch = "9.png";
    }
}
