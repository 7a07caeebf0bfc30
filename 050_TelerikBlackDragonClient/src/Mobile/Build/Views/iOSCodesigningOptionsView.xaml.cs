/*
 * Provides the iOS code-signing options view as a new MEF part for each import. It is exported
 * through the generic view interface keyed by its view model type.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Deployment;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(ICodesigningOptionsView<iOSCodesigningOptionsViewModel>))]
    public partial class iOSCodesigningOptionsView : UserControl, ICodesigningOptionsView<iOSCodesigningOptionsViewModel>
    {
        [Import]
        public iOSCodesigningOptionsViewModel ViewModel
        {
            // The as cast yields null, rather than throwing, when DataContext holds something
            // else.
            get { return this.DataContext as iOSCodesigningOptionsViewModel; }
            set { this.DataContext = value; }
        }

        public iOSCodesigningOptionsView()
        {
            InitializeComponent();
        }
    }
}
