namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Selection modes None, RaiseEvent and ZoomIn; None is zero and the default.
    /// </summary>
    public enum MouseSelectionMode
    {
        None,
        RaiseEvent,
        ZoomIn
    }
}
