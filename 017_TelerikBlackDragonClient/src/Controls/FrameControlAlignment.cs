/*
 * Lists where a frame control sits; None, value 0, is the default.
 */
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Controls
{
    public enum FrameControlAlignment
    {
        None,
        TitleBarRight,
        MenuBarRight,
    }
}
