using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Container class for tooltip formatting settings.
    /// </summary>
    internal class TooltipParameters {
		/// <summary>
		/// All three are plain properties and may be null when the setting is not given.
		/// </summary>
		public string Format{get; set;}
        public DataTemplate Template { get; set; }
        public Style Style { get; set; }        
    }
}
