namespace Telerik.Windows.Controls.Sparklines
{
	/// <summary>
    /// Represents a container for <see cref="RadScatterSparkline"/> control.
	/// </summary>
	public class ScatterContainer : IndicatorsContainerBase<ScatterItem, ScatterPanel>
	{
		/// <summary>
		/// Gets the underlying panel of this indicators container
		/// </summary>
		internal ScatterPanel ScatterPanel
		{
			// Exposes the host panel so the sparkline can forward zoom settings to it.
			get
			{
				return this.HostPanel;
			}
		}
	}
}
