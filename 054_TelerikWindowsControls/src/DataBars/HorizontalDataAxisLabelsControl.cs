namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Represents the labels of the <see cref="HorizontalDataAxis"/> control.
    /// </summary>
    public sealed class HorizontalDataAxisLabelsControl : DataAxisLabelsControlBase<HorizontalDataAxisLabel, HorizontalDataAxisLabelsPanel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalDataAxisLabelsControl"/> class.
        /// </summary>
        public HorizontalDataAxisLabelsControl()
        {
        }
    }
}
