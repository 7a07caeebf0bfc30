/*
 * A settings page view that MEF creates anew for each import. It stores its imported analytics
 * view model in the ViewModel property of the page base class.
 */
namespace Telerik.BlackDragon.Client.Analytics
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.UI.Settings;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AnalyticsView : ConfigurationPageViewBase
    {
        public AnalyticsView()
        {
            this.InitializeComponent();
        }

        [Import]
        public AnalyticsViewModel AnalyticsViewModel
        {
            get
            {
                // The cast gives null if something other than an AnalyticsViewModel was put in the
                // base property.
                return this.ViewModel as AnalyticsViewModel;
            }

            set
            {
                this.ViewModel = value;
            }
        }
    }
}
