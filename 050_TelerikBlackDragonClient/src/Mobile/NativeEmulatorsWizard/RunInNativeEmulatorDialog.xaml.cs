/*
 * Dialog created anew for each request, whose imported NativeEmulatorsDialogViewModel becomes the
 * DataContext that its XAML binds to.
 */
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.NativeEmulatorsWizard;
using Telerik.BlackDragon.Client.UI;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.Mobile.NativeEmulatorsWizard
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class RunInNativeEmulatorDialog : Dialog
    {
        public RunInNativeEmulatorDialog()
        {
            // InitializeComponent loads the XAML content. MEF sets the imported ViewModel only
            // after construction, so bindings have no data until then.
            this.InitializeComponent();
        }

        /// <summary>
        /// The wizard whose current page the dialog shows.
        /// </summary>
        [Import]
        public NativeEmulatorsDialogViewModel ViewModel
        {
            get { return (NativeEmulatorsDialogViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
