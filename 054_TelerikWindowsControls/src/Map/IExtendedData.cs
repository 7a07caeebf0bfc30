/*
 * Contract for objects that expose a settable ExtendedData property.
 */
namespace Telerik.Windows.Controls.Map
{
    public interface IExtendedData
    {
        ExtendedData ExtendedData
        {
            get;
            set;
        }
    }
}
