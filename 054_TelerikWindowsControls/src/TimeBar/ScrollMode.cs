namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Defines the scroll modes for the control.
    /// </summary>
    public enum ScrollMode
    {
        /// <summary>
        /// No scrolling enabled: neither scroll of the visible period nor zooming capabilities.
        /// </summary>
        None,

        /// <summary>
        /// Scrolling only is enabled - the visible period will scroll, but the zoom level will not change.
        /// </summary>
        ScrollOnly,

        /// <summary>
        /// Both scrolling and zooming will be active. You can zoom in a TimeBar by right-clicking on the timebar or by using the context menu.
        /// </summary>
        ScrollAndZoom
    }
}
