using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    /// <summary>
    /// Shows the item chosen in a wizard's platform list (build, publish, LivePatch): its
    /// description, sub-targets, hints and warnings.
    /// </summary>
    public partial class PlatformItemView : UserControl
    {
        public PlatformItemView()
        {
            this.InitializeComponent();
        }
    }
}
