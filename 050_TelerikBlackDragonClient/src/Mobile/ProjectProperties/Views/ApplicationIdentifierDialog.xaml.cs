/*
 * OK/Cancel dialog for the application identifier, exported as IApplicationIdentifierDialog with a
 * new instance for each import. Its behavior comes from OkCancelDialog and the XAML loaded by
 * InitializeComponent.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IApplicationIdentifierDialog))]
    public partial class ApplicationIdentifierDialog : OkCancelDialog, IApplicationIdentifierDialog
    {
        public ApplicationIdentifierDialog()
        {
            this.InitializeComponent();
        }
    }
}
