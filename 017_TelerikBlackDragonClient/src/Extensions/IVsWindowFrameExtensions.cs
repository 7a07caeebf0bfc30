/*
 * Adds an extension method that sets a window frame's frame-mode property to MDI child.
 */
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.BlackDragon.Client.Extensions
{
    public static class IVsWindowFrameExtensions
    {
        public static void SetMdiChildFrameMode(this IVsWindowFrame windowFrame)
        {
            windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_FrameMode, (int)VSFRAMEMODE.VSFM_MdiChild);
        }
    }
}
