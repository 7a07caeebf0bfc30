namespace Telerik.BlackDragon.Client.About
{
    using System.Windows;

    using Telerik.BlackDragon.Client.UI;

    public partial class AnalyticsConsentDialog : Dialog
    {
        public AnalyticsConsentDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Every button wired to this handler closes the dialog. The choice is stored by the view
        /// model's command, not here.
        /// </summary>
        private void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
