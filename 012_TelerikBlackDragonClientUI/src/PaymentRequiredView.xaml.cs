/*
 * Code-behind for a payment-required user control; a write-only setter injects the view model,
 * which becomes the DataContext.
 */
using System.Windows.Controls;
using Telerik.BlackDragon.Client.UI.Windows;

namespace Telerik.BlackDragon.Client.UI {
    public partial class PaymentRequiredView : UserControl {
        public PaymentRequiredViewModel ViewModel { set { DataContext = value; } }

        public PaymentRequiredView() {
            InitializeComponent();
        }
    }
}
