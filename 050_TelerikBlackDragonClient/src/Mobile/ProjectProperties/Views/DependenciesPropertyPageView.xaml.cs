using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views
{
    /// <summary>
    /// Interaction logic for DependenciesPropertyPageView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class DependenciesPropertyPageView : PropertyPageViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DependenciesPropertyPageView" /> class.
        /// </summary>
        public DependenciesPropertyPageView()
        {
            // NonShared makes MEF build a new view for each import, so two open editors never
            // share one instance.
            this.InitializeComponent();
        }
    }
}
