using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core;
using System.Windows.Input;

using Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.CertificationManagement
{
    /// <summary>
    /// Represents view model for creating certification request.
    /// </summary>
    [Export]
    public class CertificationRequestCreationViewModel : BusyViewModel, IPartImportsSatisfiedNotification
    {
        private readonly DelegateCommand createCertificationRequestCommand;

        /// <summary>
        /// Occurs when certificate signing request is generated.
        /// </summary>
        public event EventHandler CertificateSigningRequestGenerated;

        /// <summary>
        /// Gets or sets the certificate service.
        /// </summary>
        [Import]
        public ICryptographicIdentityStoreService CryptographicIdentityStoreService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the file dialog service.
        /// </summary>
        [Import]
        public IFileDialogService FileDialogService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the distinguished name view model.
        /// </summary>
        [Import]
        public DistinguishedNameViewModel DistinguishedNameViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the generate command.
        /// </summary>
        public ICommand CreateCertificationRequestCommand
        {
            get { return this.createCertificationRequestCommand; }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="CertificationRequestCreationViewModel" /> class.
        /// </summary>
        public CertificationRequestCreationViewModel()
        {
            // The command stays disabled while the distinguished name has validation errors; it
            // re-queries whenever those errors change.
            this.createCertificationRequestCommand = new DelegateCommand(this.GenerateCertificate, () => !this.DistinguishedNameViewModel.HasErrors);
        }

        /// <summary>
        /// Subscribes for the <see cref="System.ComponentModel.INotifyDataErrorInfo.ErrorsChanged" /> of the <see cref="DistinguishedNameViewModel" />
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Subscribed here rather than in the constructor because the imported view model is
            // null until imports are satisfied.
            this.DistinguishedNameViewModel.ErrorsChanged += (o, e) => this.createCertificationRequestCommand.RaiseCanExecuteChanged();
        }

        private void GenerateCertificate()
        {
            // Set before the call so the UI blocks until the request is generated.
            this.IsBusy = true;

            this.CryptographicIdentityStoreService.GenerateCertificateSigningRequestAsync(this.DistinguishedNameViewModel.GetDistinguishedNameValues()).
                ContinueOnSynchronizationContextWith(certificateRequest =>
                {
                    // The event and the busy reset run before PropagateExceptions, so listeners
                    // are notified and busy clears even when generation failed.
                    this.RaiseCertificateSigningRequestGeneratedEvent();
                    this.IsBusy = false;
                    // Rethrows a failure of the generation task, so the save is skipped when no
                    // request was produced.
                    certificateRequest.PropagateExceptions();

                    this.FileDialogService.SaveCertificateRequest(certificateRequest.Result);
                    // The generated stream is disposed after saving, even if the dialog was
                    // cancelled.
                    certificateRequest.Result.Dispose();
                });
        }

        private void RaiseCertificateSigningRequestGeneratedEvent()
        {
            // Copying to a local keeps a handler removed on another thread from causing a null
            // call between the check and the call.
            var currentEventHandler = this.CertificateSigningRequestGenerated;
            if (currentEventHandler != null)
            {
                currentEventHandler(this, EventArgs.Empty);
            }
        }
    }
}
