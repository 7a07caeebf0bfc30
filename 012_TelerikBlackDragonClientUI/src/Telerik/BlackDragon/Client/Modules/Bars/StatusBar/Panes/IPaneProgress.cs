namespace Telerik.BlackDragon.Client.Modules.Bars.StatusBar.Panes
{
    /// <summary>
    /// An operation begun on a status bar pane by <see cref="IStatusBarPane.BeginOperation"/>.
    /// </summary>
    public interface IPaneProgress
    {
    }
}
