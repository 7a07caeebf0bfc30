/*
 * Treats upright and upside-down portrait as portrait; every other orientation counts as not
 * portrait.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    public static class OrientationExtensions
    {
        public static bool IsPortrait(this Orientation orientation)
        {
            return orientation == Orientation.Portrait || orientation == Orientation.PortraitUpsideDown;
        }
    }
}
