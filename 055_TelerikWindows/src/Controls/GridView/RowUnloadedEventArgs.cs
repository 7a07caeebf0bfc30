namespace Telerik.Windows.Controls.GridView
{
	/// <summary>
	/// Provides information about the RowUnloaded event.
	/// </summary>
	public class RowUnloadedEventArgs : GridViewRowItemEventArgs
	{
        /// <summary>
        /// Carries the unloaded row and its grid through the base event data type.
        /// </summary>
        public RowUnloadedEventArgs(GridViewRowItem row, GridViewDataControl gridViewDataControl)
            : base(row, gridViewDataControl)
		{
		}
	}
}
