using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views
{
    /// <summary>
    /// Interaction logic for ImagesPropertyPageView.xaml
    /// </summary>
    public partial class ImagesPropertyPageView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagesPropertyPageView" /> class.
        /// </summary>
        public ImagesPropertyPageView()
        {
            // Unlike the platform image pages, this view has no export attribute, so MEF does not
            // discover it.
            this.InitializeComponent();
        }
    }
}
