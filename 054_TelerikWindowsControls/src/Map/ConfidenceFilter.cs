/*
 * Filter holding a minimum confidence, which BingGeocodeProvider converts into Bing's confidence
 * filter.
 */
namespace Telerik.Windows.Controls.Map
{
    public class ConfidenceFilter : FilterBase
    {
        public ConfidenceFilter()
            : base()
        { 
            
        }

        public Confidence MinimumConfidence { get; set; }
    }
}
