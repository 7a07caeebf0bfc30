/*
 * Code-behind for a XAML view that exposes a bindable AreBuildConfigurationsEnabled flag, which is
 * true unless it is set otherwise.
 */
namespace Telerik.BlackDragon.Client.Mobile.Build.Views {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BuildConfigurationsView.xaml
    /// </summary>
    public partial class BuildConfigurationsView : UserControl {
        public static readonly DependencyProperty AreBuildConfigurationsEnabledProperty =
            DependencyProperty.Register(
                "AreBuildConfigurationsEnabled", typeof(bool), typeof(BuildConfigurationsView),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool AreBuildConfigurationsEnabled {
            get { return (bool)this.GetValue(AreBuildConfigurationsEnabledProperty); }
            set { this.SetValue(AreBuildConfigurationsEnabledProperty, value); }
        }

        public BuildConfigurationsView() {
            this.InitializeComponent();
        }
    }
}
