/*
 * Plain value type pairing an integer width with a height.
 */
namespace Telerik.BlackDragon.Common.Data.ImageService
{
    public struct Size
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }
}
