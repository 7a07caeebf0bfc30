/*
 * A property page that hosts per-platform asset tabs. The XAML must load first, because the next
 * step reaches the generated assetsViewTabs element and the view model, then initializes the view
 * model and clears sorting on the tabs.
 */
using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;
using Telerik.BlackDragon.Client.Mobile.ProjectProperties.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views
{
    /// <summary>
    /// Interaction logic for AssetsPropertyPageView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class AssetsPropertyPageView : PropertyPageViewBase
    {
        public AssetsPropertyPageView()
        {
            this.InitializeComponent();
            this.InitializeAssetPages();
        }

        private void InitializeAssetPages()
        {
            ((AssetsPropertyPageViewModel)this.ViewModel).Initialize();
            // With no sort descriptions, the tabs keep the order of their source items.
            this.assetsViewTabs.Items.SortDescriptions.Clear();
        }
    }
}
