/*
 * A MEF-exported dialog that takes its publish wizard view model by import and stores it as the
 * DataContext, so the XAML bindings resolve against that wizard.
 */
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.Publish
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class PublishDialog : Dialog
    {
        public PublishDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The wizard whose current page the dialog shows.
        /// </summary>
        [Import]
        public PublishWizardViewModel ViewModel
        {
            // The getter casts whatever DataContext holds, so if other code assigns a non-wizard
            // DataContext, reading this property throws an InvalidCastException.
            get { return (PublishWizardViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
