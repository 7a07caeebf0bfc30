/*
 * Code-behind for an exported WPF dialog window that only loads its XAML content.
 */
using System.ComponentModel.Composition;
using System.Windows;

namespace Telerik.BlackDragon.Client.Mobile.Views.BuildWizard
{
    [Export]
    public partial class DownloadWindowsPhoneAETDialog : Window
    {
        public DownloadWindowsPhoneAETDialog()
        {
            InitializeComponent();
        }
    }
}
