using Xilium.CefGlue;

namespace Welmelin.CefGlue.WPF
{
    /// <summary>
    /// Pages hosted in the IDE show no browser context menu (back, reload, view source...).
    /// </summary>
    public class WelmelinWpfCefContextMenuHandler : CefContextMenuHandler
    {
        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
            model.Clear();
        }
    }
}
