/*
 * Dialog whose layout is defined in markup; the constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Tutorials.Views
{
    /// <summary>
    /// Interaction logic for TutorialsOverlayDialog.xaml
    /// </summary>
    public partial class TutorialsOverlayDialog : Client.UI.Dialog
    {
        public TutorialsOverlayDialog()
        {
            // Builds the elements declared in the XAML half of this partial class.
            this.InitializeComponent();
        }
    }
}
