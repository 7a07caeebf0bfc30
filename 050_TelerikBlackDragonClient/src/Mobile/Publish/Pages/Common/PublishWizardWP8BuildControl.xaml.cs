/*
 * A publish wizard user control that mirrors its DataContext into a typed ViewModel property
 * through a binding made in its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.Common
{
    public partial class PublishWizardWP8BuildControl : UserControl
    {
        /// <summary>
        /// Registered as object, so any data context is stored here.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(object), typeof(PublishWizardWP8BuildControl));

        public PublishWizardWP8ViewModel ViewModel
        {
            get
            { 
                // The cast throws if the bound data context is a non-null object of another type.
                return (PublishWizardWP8ViewModel)this.GetValue(ViewModelProperty); 
            }

            set 
            { 
                this.SetValue(ViewModelProperty, value); 
            }
        }

        public PublishWizardWP8BuildControl()
        {
            // The two-way self-binding keeps ViewModel and DataContext equal in both directions,
            // and it is set before the XAML loads.
            this.SetBinding(ViewModelProperty, new Binding("DataContext") { Source = this, Mode = BindingMode.TwoWay });

            this.InitializeComponent();
        }
    }
}
