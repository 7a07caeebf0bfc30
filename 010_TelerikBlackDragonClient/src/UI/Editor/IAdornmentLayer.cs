/*
 * Named overlay in an editor view that places arbitrary objects at points, either absolutely or
 * relative to a corner of the viewport.
 */
using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Editor
{
    public enum AdornmentPlacement
    {
        Absolute,
        ViewportRelativeTopLeft,
        ViewportRelativeTopRight,
        ViewportRelativeBottomLeft,
        ViewportRelativeBottomRight
    }

    public interface IAdornmentLayer
    {
        void AddAdornment(object adornment, Point location, AdornmentPlacement placement);

        void UpdateAdornment(object adornment, Point location, AdornmentPlacement placement);

        /// <summary>
        /// Moves an adornment without passing a new placement.
        /// </summary>
        void UpdateAdornmentPosition(object adornment, Point location);

        void RemoveAdornment(object adornment);

        void Clear();
    }
}
