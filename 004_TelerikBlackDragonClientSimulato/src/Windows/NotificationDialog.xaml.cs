/*
 * Shows a dialog bound to a NotificationDialogViewModel and closes it when that view model raises
 * Dismissed. The ViewModel setter moves the Dismissed subscription from the old view model to the
 * new one and copies the title, so only the current view model can close the window.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    using Telerik.BlackDragon.Client.Simulator.Sensors;
    using Telerik.BlackDragon.Client.UI;

    /// <summary>
    /// An alert, confirm or prompt of the simulated app; it closes when the user answers or the
    /// notification is cancelled.
    /// </summary>
    public partial class NotificationDialog : Dialog
    {
        private NotificationDialogViewModel viewModel;

        public NotificationDialog()
        {
            this.InitializeComponent();
        }

        public NotificationDialogViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }

            set
            {
                if (this.viewModel != null)
                {
                    this.viewModel.Dismissed -= this.OnDismissed;
                }

                this.viewModel = value;
                this.DataContext = value;
                this.Title = value == null ? null : value.Title;
                if (value != null)
                {
                    value.Dismissed += this.OnDismissed;
                }
            }
        }

        private void OnDismissed(object sender, System.EventArgs e)
        {
            // Unsubscribing before Close keeps a later Dismissed from this view model from closing
            // the dialog again.
            this.ViewModel.Dismissed -= this.OnDismissed;
            this.Close();
        }
    }
}
