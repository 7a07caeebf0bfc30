/*
 * Code-behind for a dialog that shows barcode text with a title, header and footer, copying its
 * constructor arguments into the view model held in DataContext.
 */
using Telerik.BlackDragon.Client.UI.Windows;

namespace Telerik.BlackDragon.Client.UI.Views
{
    public partial class QRCodeDialog : Dialog
    {
        private QRCodeDialogViewModel ViewModel { get { return (QRCodeDialogViewModel)this.DataContext; } }

        public QRCodeDialog(string title, string header, string barcodeText, string description)
        {
            InitializeComponent();
            // The DataContext is expected to be set by InitializeComponent, so the view model is
            // touched only after that call.
            ViewModel.Header = header;
            ViewModel.BarcodeText = barcodeText;
            ViewModel.Title = title;
            ViewModel.Footer = description;
        }
    }
}
