/*
 * Tool window hosting TutorialsView under a fixed GUID, captioned "Interactive Tutorials".
 */
using System.Runtime.InteropServices;

namespace Telerik.BlackDragon.Client.Tutorials.Views
{
    [Guid("FE70C182-CEEC-456C-98CD-1C11421FF90A")]
    internal class TutorialsToolWindow : ToolWindowBase<TutorialsView>
    {
        public TutorialsToolWindow()
        {
            this.Caption = "Interactive Tutorials";
        }
    }
}
