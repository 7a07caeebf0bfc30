/*
 * Holds a status bar height and the file names of its horizontal and vertical images.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    public class StatusBarInfo
    {
        public int Height { get; set; }

        public string HorizontalImage { get; set; }

        public string VerticalImage { get; set; }
    }
}
