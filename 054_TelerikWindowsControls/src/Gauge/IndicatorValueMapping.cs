namespace Telerik.Windows.Controls.Gauge
{
    using System.ComponentModel;
    using Telerik.Windows.Data;

    /// <summary>
    /// This class represents an individual mapping between a field from the RadGauge indicator's ValueSource and the IndicatorValueMember member that should be mapped to it.
    /// </summary>
    [Description("This class represents an individual mapping between a field from the RadGauge indicator's ValueSource and the IndicatorValueMember member that should be mapped to it.")]
    public class IndicatorValueMapping
    {
        /// <summary>
        /// Initializes a new instance of the ItemMapping class.
        /// </summary>
        [Description("Initializes a new instance of the ItemMapping class.")]
        public IndicatorValueMapping()
        {
            // The default maps a field named "Value" to the indicator value.
            this.FieldName = "Value";
            this.ValueMember = IndicatorValueMember.Value;
        }

        /// <summary>
        /// Initializes a new instance of the ItemMapping class.
        /// </summary>
        /// <param name="fieldName">Specifies the data field that should be mapped to a RadGauge ScaleSection object.</param>
        /// <param name="valueMember">Specifies the IndicatorValueMember member that should be mapped to the data field.</param>
        [Description("Initializes a new instance of the ItemMapping class.")]
        public IndicatorValueMapping(string fieldName, IndicatorValueMember valueMember)
        {
            this.FieldName = fieldName;
            this.ValueMember = valueMember;
        }

        /// <summary>
        /// The IndicatorValueMember member that should be mapped to the data field from the ValueSource.
        /// </summary>
        [Description("The IndicatorValueMember member that should be mapped to the data field from the ValueSource.")]
        public IndicatorValueMember ValueMember
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a field name in the context of the datasource the indicator is bound to.
        /// </summary>
        [Description("Gets or sets a field name in the context of the datasource the indicator is bound to.")]
        public string FieldName
        {
            get;
            set;
        }
    }
}
