namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Spring animation scopes All, Panning and Zooming; All is zero and the default.
    /// </summary>
    public enum SpringAnimationsMode
    {
        All,
        Panning,
        Zooming
    }
}
