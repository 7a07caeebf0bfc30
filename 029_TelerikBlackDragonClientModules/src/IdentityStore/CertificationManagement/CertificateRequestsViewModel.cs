/*
 * Shows the identity store service's pending certificate requests for selection and drives three
 * commands on them: deleting a request after a yes/no prompt, saving a request as a .csr file, and
 * completing a request with a signed .cer certificate. Completion parses the chosen file and
 * derives a unique name from the certificate's public key. It imports the certificate only when a
 * pending request has that name, ignoring case. Imports must be satisfied before
 * CertificateRequests is read, because the list comes straight from the service.
 * OnImportsSatisfied then ties the completion command's enabled state to changes in that list.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Input;

using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Collections;
using Telerik.BlackDragon.Common.Cryptography;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    /// <summary>
    /// Represents view model for managing certificate requests.
    /// </summary>
    [Export]
    public class CertificateRequestsViewModel : ItemSelectionViewModel<ICertificateRequest>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Held as concrete DelegateCommand types so RaiseCanExecuteChanged can be called on them.
        /// The public properties expose them only as ICommand.
        /// </summary>
        private readonly DelegateCommand<ICertificateRequest> deleteCertificateRequestCommand;
        private readonly DelegateCommand<ICertificateRequest> downloadCertificateRequestCommand;
        private readonly DelegateCommand completeCertificationRequestCommand;

        /// <summary>
        /// Gets the delete certificate request command.
        /// </summary>
        public ICommand DeleteCertificateRequestCommand
        {
            get { return this.deleteCertificateRequestCommand; }
        }

        /// <summary>
        /// Gets the download certificate request command.
        /// </summary>
        public ICommand DownloadCertificateRequestCommand
        {
            get { return this.downloadCertificateRequestCommand; }
        }

        /// <summary>
        /// Gets the complete certificate command.
        /// </summary>
        public ICommand CompleteCertificationRequestCommand
        {
            get { return this.completeCertificationRequestCommand; }
        }

        /// <summary>
        /// Gets the certificate requests.
        /// </summary>
        public IObservableEnumerable<ICertificateRequest> CertificateRequests
        {
            // The list is owned by the service and read on every access, never cached here.
            get { return this.CryptographicIdentityStoreService.CertificateRequests; }
        }

        /// <summary>
        /// Gets or sets the cryptographic identity store service.
        /// </summary>
        [Import]
        internal ICryptographicIdentityStoreService CryptographicIdentityStoreService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the file dialog service.
        /// </summary>
        [Import]
        internal IFileDialogService FileDialogService
        {
            get;
            set;
        }

        [Import]
        internal IMessageDisplayService MessageDisplayService
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateRequestsViewModel"/> class.
        /// </summary>
        public CertificateRequestsViewModel()
        {
            // Delete has no can-execute predicate, so it stays enabled whatever its parameter is.
            // Download requires a non-null request.
            this.deleteCertificateRequestCommand = new DelegateCommand<ICertificateRequest>(this.OnDeleteCertificateRequest);
            this.downloadCertificateRequestCommand = new DelegateCommand<ICertificateRequest>(this.OnDownloadCertificateRequest, r => r != null);
            // CanCompleteCertificate depends on the collection rather than the selection, so it is
            // refreshed from OnCertificateRequestsChanged.
            this.completeCertificationRequestCommand = new DelegateCommand(this.CompleteCertificationRequest, this.CanCompleteCertificate);
        }

        /// <summary>
        /// Subscribes for the <see cref="System.Collections.Specialized.INotifyCollectionChanged" /> of the <see cref="CertificateRequests"/>.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.CertificateRequests.CollectionChanged += this.OnCertificateRequestsChanged;
        }

        private void OnDeleteCertificateRequest(ICertificateRequest request)
        {
            var message = string.Format("Are you sure you want to delete request: {0} ?", request.Subject);

            // A plain ContinueWith reads the answer, not the synchronization context. Only a Yes
            // answer leads to removal.
            this.MessageDisplayService.ShowMessage(message, "Delete Certificate Request", MessageBoxButton.YesNo, NotificationImage.Warning).
                ContinueWith(task =>
                {
                    if (task.Result == MessageBoxResult.Yes)
                    {
                        // Removal is keyed by UniqueName, although the prompt shows the Subject.
                        this.CryptographicIdentityStoreService.RemoveCertificateRequestAsync(request.UniqueName);
                    }
                });
        }

        private void OnDownloadCertificateRequest(ICertificateRequest request)
        {
            // The continuation runs on the synchronization context, so the save dialog opens on
            // that context. The downloaded stream is disposed afterwards, whether or not the user
            // picked a file.
            this.CryptographicIdentityStoreService.DownloadCertificateRequestAsync(request.UniqueName).
                ContinueOnSynchronizationContextWith(task =>
                {
                    this.FileDialogService.SaveCertificateRequest(task.Result);
                    task.Result.Dispose();
                });
        }

        private void CompleteCertificationRequest()
        {
            // Only .cer files are offered. A cancelled dialog yields null and nothing further
            // happens.
            var certificateRequestFilter = new FileTypeFilter("Certificate", "cer");
            var certificateFile = this.FileDialogService.BrowseForSingleFile(certificateRequestFilter);
            if (certificateFile != null)
            {
                this.TryImportCertificate(certificateFile.Contents.OpenRead());
            }
        }

        private bool CanCompleteCertificate()
        {
            return this.CertificateRequests.Any();
        }

        private void TryImportCertificate(Stream certificateStream)
        {
            Org.BouncyCastle.X509.X509Certificate certificate;
            if (CertificateHelper.TryParseX509Certificate(certificateStream, out certificate))
            {
                // Parsing has moved the stream's position. The rewound stream is passed on so the
                // import reads the same bytes from the start.
                this.HandleValidCertificate(certificate, certificateStream.Rewind());
                return;
            }

            // Reached only when the file does not parse as an X.509 certificate.
            var message = "Import was not successful. Certificate is not valid.";
            this.MessageDisplayService.ShowMessage(message, "Unsuccessful import");
        }

        private void HandleValidCertificate(Org.BouncyCastle.X509.X509Certificate certificate, Stream certificateStream)
        {
            // The name comes from the public key, so a certificate matches the request whose key
            // pair it was issued for, whatever its subject.
            string certificateUniqueName = CertificateHelper.GenerateUniqueName(certificate.GetPublicKey());

            // Uses the same ordinal, case-insensitive rule as CertificateRequest.Equals, so a
            // derived "ab12" matches a stored "AB12".
            bool containsRequest = this.CertificateRequests.Any(cert => cert.UniqueName.Equals(certificateUniqueName, StringComparison.OrdinalIgnoreCase));
            if (containsRequest)
            {
                // The continuation clears IsBusy without inspecting the task, so the indication
                // ends whether the import succeeds or fails.
                this.SetBusyIndication("Completing Request");

                this.CryptographicIdentityStoreService.ImportCertificateAsync(certificateStream).
                    ContinueOnSynchronizationContextWith(task => this.IsBusy = false);
            }
            else
            {
                var message = "Import was not successful. There is no certificate request and private key that matches your certificate.";
                this.MessageDisplayService.ShowMessage(message, "Unsuccessful import");
            }
        }

        /// <summary>
        /// Raises the <see cref="DelegateCommandBase.RaiseCanExecuteChanged" /> event.
        /// </summary>
        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);

            // Selection changes re-evaluate only delete and download. The completion command
            // follows the collection instead.
            this.deleteCertificateRequestCommand.RaiseCanExecuteChanged();
            this.downloadCertificateRequestCommand.RaiseCanExecuteChanged();
        }

        private void OnCertificateRequestsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Runs on every add, remove or reset, so the completion command becomes disabled once
            // the last request is removed and enabled again when one appears.
            this.completeCertificationRequestCommand.RaiseCanExecuteChanged();
        }
    }
}
