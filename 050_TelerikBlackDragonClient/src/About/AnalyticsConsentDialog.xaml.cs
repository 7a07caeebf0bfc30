/*
 * A modal dialog that MEF creates anew for each import. The imported consent view model becomes
 * its data context. Its only code-behind logic closes the dialog.
 */
namespace Telerik.BlackDragon.Client.About
{
    using System.ComponentModel.Composition;
    using System.Windows;

    using Telerik.BlackDragon.Client.Analytics.ViewModels;
    using Telerik.BlackDragon.Client.UI;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AnalyticsConsentDialog : Dialog
    {
        public AnalyticsConsentDialog()
        {
            this.InitializeComponent();
        }

        [Import]
        internal AnalyticsConsentViewModel ViewModel
        {
            // This returns null when the data context holds some other type.
            get { return this.DataContext as AnalyticsConsentViewModel; }
            set { this.DataContext = value; }
        }

        private void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            // The handler only closes the dialog and saves nothing itself. Any saving has to
            // happen through bindings on the view model.
            this.Close();
        }
    }
}
