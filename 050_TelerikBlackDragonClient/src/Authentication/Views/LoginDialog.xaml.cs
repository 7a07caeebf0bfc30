/*
 * Code-behind for the login dialog; MEF injects the LoginViewModel and it becomes the DataContext
 * that the XAML bindings read.
 */
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Authentication.Views
{
    [Export]
    public partial class LoginDialog : Dialog
    {
        [Import]
        public LoginViewModel ViewModel
        {
            get
            {
                // The as-cast returns null instead of throwing when the DataContext holds some
                // other type.
                return this.DataContext as LoginViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public LoginDialog()
        {
            this.InitializeComponent();
        }
    }
}
