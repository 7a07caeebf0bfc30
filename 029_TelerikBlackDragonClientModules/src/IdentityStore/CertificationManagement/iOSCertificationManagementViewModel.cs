/*
 * Backs the iOS certification management view. It exposes a command that opens the certification
 * request creation dialog. Once MEF has set its imports, it passes both the iOS identity list and
 * the certificate requests view model to AdaptBusy from the base class. The dialog is resolved by
 * interface through the imported dialog service only when the command runs.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.CertificationManagement;
using Telerik.BlackDragon.Client.UI.Commands;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class iOSCertificationManagementViewModel: CertificationManagementViewModelBase, IPartImportsSatisfiedNotification
    {
        readonly DelegateCommand createCertificationRequestCommand;
        public ICommand CreateCertificationRequestCommand
        {
            get
            {
                return this.createCertificationRequestCommand;
            }
        }

        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public iOSCryptographicIdentityViewModel CryptographicIdentityViewModel { get; set; }

        [Import]
        public CertificateRequestsViewModel CertificateRequestsViewModel { get; set; }

        public iOSCertificationManagementViewModel()
        {
            // The command is built in the constructor because its field is readonly. Imports are
            // not yet set here, but the command reads DialogService only when executed.
            this.createCertificationRequestCommand = new DelegateCommand(this.ShowCertificationRequestCreationDialog);
        }

        public void OnImportsSatisfied()
        {
            // Both calls run after the imports are set, so neither view model is null at this
            // point.
            this.AdaptBusy(this.CryptographicIdentityViewModel);
            this.AdaptBusy(this.CertificateRequestsViewModel);
        }

        void ShowCertificationRequestCreationDialog()
        {
            this.DialogService.ShowDialog<ICertificationRequestCreationDialog>();
        }
    }
}
