/*
 * Contract for objects carrying two settable MapShapeFill values, a normal ShapeFill and a
 * HighlightFill.
 */
namespace Telerik.Windows.Controls.Map
{
    public interface IColorable
    {
        MapShapeFill HighlightFill
        {
            get;
            set;
        }

        MapShapeFill ShapeFill
        {
            get;
            set;
        }
    }
}
