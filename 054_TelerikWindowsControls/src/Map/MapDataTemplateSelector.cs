/*
 * A DataTemplateSelector without selection logic, carrying a settable InformationLayer.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    public class MapDataTemplateSelector : DataTemplateSelector
    {
        public InformationLayer Layer { get; set; }
    }
}
