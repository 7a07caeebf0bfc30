/*
 * Hosts StartPageView in a tool window with a fixed GUID and caption.
 */
using System.Runtime.InteropServices;

namespace Telerik.BlackDragon.Client.StartPage.Views
{
    [Guid("3926F2E3-74CF-4F86-9348-EA4B61547A91")]
    class StartPageToolWindow : ToolWindowBase<StartPageView>
    {
        public StartPageToolWindow()
        {
            this.Caption = "Telerik Platform Start Page";
        }
    }
}
