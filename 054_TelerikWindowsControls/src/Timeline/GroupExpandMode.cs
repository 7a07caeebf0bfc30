namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Lists the supported expand modes for the <see cref="Timeline"/> band groups.
    /// </summary>
    public enum GroupExpandMode
    {
        /// <summary>
        /// No group can be expanded at a given point of time.
        /// </summary>
        None,

        /// <summary>
        /// Only one group can be expanded at a given point of time.
        /// </summary>
        Single,

        /// <summary>
        /// Multiple groups can be expanded at the same time.
        /// </summary>
        Multiple
    }
}
