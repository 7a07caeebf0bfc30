/*
 * A user control that exposes its DataContext as a typed ViewModel property by binding the two in
 * its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Telerik.BlackDragon.Client.Mobile.Android.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.Common
{
    public partial class PublishWizardAndroidControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(object), typeof(PublishWizardAndroidControl));

        public PublishGooglePlayViewModel ViewModel
        {
            // Throws InvalidCastException if the data context holds another non-null type.
            get { return (PublishGooglePlayViewModel)this.GetValue(ViewModelProperty); }
            set { this.SetValue(ViewModelProperty, value); }
        }

        public PublishWizardAndroidControl()
        {
            // The two-way binding makes ViewModel track the inherited or assigned DataContext, and
            // setting ViewModel writes back into DataContext.
            this.SetBinding(ViewModelProperty, new Binding("DataContext") { Source = this, Mode = BindingMode.TwoWay });

            this.InitializeComponent();
        }
    }
}
