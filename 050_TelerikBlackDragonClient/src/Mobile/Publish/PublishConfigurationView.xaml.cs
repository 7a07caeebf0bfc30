using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.Publish
{
    /// <summary>
    /// Interaction logic for PublishConfigurationView.xaml
    /// </summary>
    public partial class PublishConfigurationView : UserControl
    {
        /// <summary>
        /// The view has no content; the constructor only loads the empty XAML.
        /// </summary>
        public PublishConfigurationView()
        {
            this.InitializeComponent();
        }
    }
}
