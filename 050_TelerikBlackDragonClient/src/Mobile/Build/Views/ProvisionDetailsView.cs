/*
 * A templated WPF control that shows a Provision through a ProvisionDetailsViewModel it gets for
 * itself. Data moves both ways. A Provision set on the control, usually by binding, is pushed into
 * the view model, and the view model's selection is copied back out into SelectedCertificate. Once
 * the template is applied, its grid gets the view model as DataContext, so bindings inside that
 * grid target the view model and not the control's inherited context.
 */
namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.BlackDragon.Client.Mobile.iOS;
    using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels;
    using Telerik.BlackDragon.Common.ServiceLocation;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    public class ProvisionDetailsView : Control
    {
        private readonly ProvisionDetailsViewModel viewModel;

        /// <summary>
        /// Changes are forwarded to the view model by OnProvisionPropertyChanged. WPF skips the
        /// callback when an equal value is set again.
        /// </summary>
        public static readonly DependencyProperty ProvisionProperty =
            DependencyProperty.Register("Provision", typeof(Provision), typeof(ProvisionDetailsView), new PropertyMetadata(OnProvisionPropertyChanged));

        public static readonly DependencyProperty SelectedCertificateProperty =
            DependencyProperty.Register("SelectedCertificate", typeof(X509CertificateViewModel), typeof(ProvisionDetailsView), new PropertyMetadata(null));

        public static readonly DependencyProperty IsImportCertificateButtonVisibleProperty =
            DependencyProperty.Register("IsImportCertificateButtonVisible", typeof(bool), typeof(ProvisionDetailsView), new PropertyMetadata(null));

        static ProvisionDetailsView()
        {
            // Makes WPF look up the default style, and with it the template, keyed by this exact
            // type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProvisionDetailsView), new FrameworkPropertyMetadata(typeof(ProvisionDetailsView)));
        }

        private static void OnProvisionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (ProvisionDetailsView)d;
            view.OnProvisionChanged();
        }

        public Provision Provision
        {
            get { return (Provision)GetValue(ProvisionProperty); }
            set { SetValue(ProvisionProperty, value); }
        }

        public X509CertificateViewModel SelectedCertificate
        {
            get { return (X509CertificateViewModel)GetValue(SelectedCertificateProperty); }
            set { SetValue(SelectedCertificateProperty, value); }
        }

        public bool IsImportCertificateButtonVisible
        {
            get { return (bool)GetValue(IsImportCertificateButtonVisibleProperty); }
            set { SetValue(IsImportCertificateButtonVisibleProperty, value); }
        }

        public ProvisionDetailsView()
        {
            // The view model is taken from the service locator at construction, before any
            // template is applied or any Provision is set.
            this.viewModel = ServiceLocator.Current.GetService<ProvisionDetailsViewModel>();
            this.viewModel.SelectedItemsChanged += this.OnViewModelSelectedItemsChanged;
        }

        private void OnViewModelSelectedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // SelectedCertificate mirrors the view model's single SelectedItem after each
            // selection change, so outer bindings on it see the current pick.
            this.SelectedCertificate = this.viewModel.SelectedItem;
        }

        private void OnProvisionChanged()
        {
            this.viewModel.Provision = this.Provision;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template part is looked up by its name as written. If the template lacks it, the
            // view model is never attached as a DataContext.
            var grid = this.Template.FindName("ProvionDetailsViewGrid", this) as Grid;
            if (grid != null)
            {
                grid.DataContext = this.viewModel;
            }
        }
    }
}
