/*
 * Tool window that hosts a DataNavigatorView, is identified to the shell by its fixed Guid, and
 * carries the caption "Data Navigator".
 */
using Telerik.BlackDragon.Client.DataNavigator.Views;

namespace Telerik.BlackDragon.Client.DataNavigator.Views
{
    using System.Runtime.InteropServices;

    [Guid("75B2AFB4-FAF5-4133-8EF1-B00D5B976C67")]
    internal class DataNavigatorToolWindow : ToolWindowBase<Telerik.SelnoRex.DataNavigator.Views.DataNavigatorView>
    {
        public DataNavigatorToolWindow()
        {
            this.Caption = "Data Navigator";
        }
    }
}
