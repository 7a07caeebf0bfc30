/*
 * Where the developer tools pane sits: bottom, right or undocked.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    public enum DockSide
    {
        Bottom,

        Right,

        Undocked
    }
}
