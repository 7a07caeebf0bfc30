using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    /// <summary>
    /// Interaction logic for BuildWizardDialog.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BuildWizardDialog : Dialog
    {
        /// <summary>
        /// NonShared, so each import gets a new dialog instance.
        /// </summary>
        public BuildWizardDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The wizard whose current page the dialog shows.
        /// </summary>
        [Import]
        public BuildWizardDialogViewModel ViewModel
        {
            get { return (BuildWizardDialogViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
