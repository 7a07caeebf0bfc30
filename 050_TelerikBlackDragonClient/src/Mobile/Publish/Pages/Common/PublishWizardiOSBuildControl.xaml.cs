/*
 * A WPF user control that keeps its ViewModel dependency property equal to its own DataContext
 * through a two-way binding to itself. The control's XAML can therefore reach the publish view
 * model through ViewModel, while the value still comes from the DataContext passed down to the
 * control.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Mobile.Publish.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.Common
{
    /// <summary>
    /// Interaction logic for PublishWizardiOSBuildControl.xaml
    /// </summary>
    public partial class PublishWizardiOSBuildControl : UserControl
    {
        /// <summary>
        /// The property is registered with type object, so any value can be stored, but the getter
        /// casts it to PublishAppStoreViewModel. The DataContext must therefore be that type or
        /// null, or reading ViewModel throws.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(object), typeof(PublishWizardiOSBuildControl));

        public PublishAppStoreViewModel ViewModel
        {
            get
            {
                return (PublishAppStoreViewModel)this.GetValue(PublishWizardiOSBuildControl.ViewModelProperty);
            }

            set
            {
                this.SetValue(PublishWizardiOSBuildControl.ViewModelProperty, value);
            }
        }

        public PublishWizardiOSBuildControl()
        {
            // The binding is set before InitializeComponent, so ViewModel already follows
            // DataContext when the XAML loads. Because the mode is TwoWay, assigning ViewModel
            // writes the value back into DataContext.
            this.SetBinding(PublishWizardiOSBuildControl.ViewModelProperty, new System.Windows.Data.Binding("DataContext") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            this.InitializeComponent();
        }
    }
}
