/*
 * A user control that exposes its DataContext as a typed ViewModel dependency property, linked by
 * a two-way binding, so either can be set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    public partial class IonPageControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(nameof (ViewModel), typeof (IonPageViewModelBase), typeof (IonPageControl));

        public IonPageViewModelBase ViewModel
        {
            get
            {
                return (IonPageViewModelBase) this.GetValue(ViewModelProperty);
            }
            set
            {
                this.SetValue(ViewModelProperty, value);
            }
        }

        public IonPageControl()
        {
            // The binding is applied before InitializeComponent loads the XAML. TwoWay mode writes
            // a ViewModel assignment back into DataContext.
            this.SetBinding(ViewModelProperty, new Binding("DataContext")
            {
                Source = this,
                Mode = BindingMode.TwoWay
            });
            this.InitializeComponent();
        }
    }
}
