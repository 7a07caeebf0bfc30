namespace Telerik.Windows.Controls.Sparklines
{
	/// <summary>
	/// Represents a minimal data point object that provides minimal API's to construct VisualSparklineDataPoint objects with Y relative values calculated.
	/// </summary>
	public class ScatterDataPoint : VisualDataPoint
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ScatterDataPoint"/> class.
		/// </summary>
		public ScatterDataPoint()
		{
			// NaN marks a point whose relative position has not yet been scaled against a range.
			this.YRelativePoint = double.NaN;
			this.XRelativePoint = double.NaN;
		}

		/// <summary>
        /// Gets or sets the relative Y position for this <see cref="ScatterDataPoint"/>.
		/// </summary>
		public double YRelativePoint
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the relative X position for this <see cref="ScatterDataPoint"/>.
		/// </summary>
		public double XRelativePoint
		{
			get;
			set;
		}

		internal override void OnXIndexChanged()
		{
			base.OnXIndexChanged();
			this.ReScaleRelativePoint();
		}

		protected override void OnDataRangeChanged()
		{
			this.ReScaleRelativePoint();
		}

		protected override void OnDataValueChanged()
		{
			this.ReScaleRelativePoint();
		}

		/// <summary>
		/// Maps raw values into the range's relative scale; an axis whose value is null keeps its
		/// previous relative value (NaN if never set).
		/// </summary>
		private void ReScaleRelativePoint()
		{
		    if (this.YValue.HasValue)
		    {
		        this.YRelativePoint = this.YRange.ScaleToRange(this.YValue.Value);
		    }
		    if (this.XValue.HasValue)
		    {
		        this.XRelativePoint = this.XRange.ScaleToRange(this.XValue.Value);
		    }
		}
	}
}
