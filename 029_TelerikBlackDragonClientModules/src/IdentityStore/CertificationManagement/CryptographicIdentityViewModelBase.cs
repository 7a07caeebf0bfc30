/*
 * Base view model for one platform's list of cryptographic identities. It mirrors the identity
 * store service's collection into selectable items, filtered by IsSupportedCryptographicIdentity,
 * and drives the delete, import, export and certificate display commands. After MEF sets the
 * imports, OnImportsSatisfied loads the current identities and subscribes through a weak event, so
 * later store changes reach OnIdentitiesCollectionChanged and keep ProtectedItems in step. Import
 * reads a chosen p12 file, tries an empty password, then prompts until the store loads or the user
 * cancels, and hands the file to the service. Export confirms a password, downloads the identity
 * and writes it to a file the user picks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.Services;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.WeakEvents;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Collections;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Org.BouncyCastle.Pkcs;
using System.IO;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    public abstract class CryptographicIdentityViewModelBase:ItemSelectionViewModel<CryptographicIdentityItem>,
            System.Windows.IWeakEventListener, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Commands are created once in the constructor. Export and show-certificate take a
        /// can-execute check tied to the selection, which OnSelectedItemChanged re-evaluates.
        /// </summary>
        readonly DelegateCommand<CryptographicIdentityItem> deleteCryptographicIdentityCommand;
        readonly DelegateCommand importCryptographicIdentityCommand;
        readonly DelegateCommand exportCryptographicIdentityCommand;
        readonly DelegateCommand showCertificateCommand;

        [Import]
        public ICryptographicIdentityStoreService CryptographicIdentityStoreService { get; set; }

        [Import]
        public IFileDialogService FileDialogService { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }
        
        [Import]
        public IPasswordDialogService PasswordDialogService { get; set; }

        public ICommand DeleteCryptographicIdentityCommand
        {
            get 
            { 
                return this.deleteCryptographicIdentityCommand; 
            }
        }
        
        public ICommand ImportCryptographicIdentityCommand
        {
            get 
            { 
                return this.importCryptographicIdentityCommand; 
            }
        }

        public ICommand ExportCryptographicIdentityCommand
        {
            get 
            { 
                return this.exportCryptographicIdentityCommand; 
            }
        }

        public ICommand ShowCertificateCommand
        {
            get 
            { 
                return this.showCertificateCommand; 
            }
        }
        
        protected CryptographicIdentityViewModelBase()
        {
            // Delete receives the item as its command parameter, so it acts on whichever item is
            // passed, not necessarily the selected one.
            this.deleteCryptographicIdentityCommand = new DelegateCommand<CryptographicIdentityItem>(this.OnDeleteCryptographicIdentity);
            this.exportCryptographicIdentityCommand = new DelegateCommand(this.ExportCryptographicIdentity, this.CanExportCryptographicIdentity);
            this.importCryptographicIdentityCommand = new DelegateCommand(this.OnImportCryptographicIdentityCommand);
            this.showCertificateCommand = new DelegateCommand(ShowCertificateUI, CanShowCertificateUI);
           
        }

        public void OnImportsSatisfied()
        {
            // Existing identities are added before subscribing, so the list starts from the
            // current snapshot and later changes arrive as events.
            this.AddCryptographicIdentityItems(this.CryptographicIdentityStoreService.Identities);

            // The weak listener lets the store service's collection notify this view model without
            // keeping it alive.
            WeakEventManager<ObservableEnumerableCollectionChangedEventManager<ICryptographicIdentity>, IObservableEnumerable<ICryptographicIdentity>, NotifyCollectionChangedEventArgs>.AddListener(
                this.CryptographicIdentityStoreService.Identities, this);
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only events from the collection-changed manager are handled; returning false for any
            // other manager reports the event as not handled.
            if (managerType == typeof(ObservableEnumerableCollectionChangedEventManager<ICryptographicIdentity>))
            {
                this.OnIdentitiesCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
                return true;
            }

            return false;
        }

        void OnIdentitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Replace and Move actions have no case and leave the list unchanged.
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var added = eventArgs.NewItems.Cast<ICryptographicIdentity>();
                    this.AddCryptographicIdentityItems(added);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var removed = eventArgs.OldItems.Cast<ICryptographicIdentity>();
                    this.RemoveCryptographicIdentityItems(removed);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset event carries no items, so the sender (the store's collection
                    // itself) is read as the new full set.
                    var resetCollection = (IEnumerable<ICryptographicIdentity>)sender;
                    this.UpdateCryptographicIdentityItems(resetCollection);
                    break;
            }
        }

        void AddCryptographicIdentityItems(IEnumerable<ICryptographicIdentity> identities)
        {
            IEnumerable<CryptographicIdentityItem> cryptographicIdentityItems = this.CreateCryptographicIdentityItems(identities);
            this.ProtectedItems.AddRange(cryptographicIdentityItems);
        }

        void RemoveCryptographicIdentityItems(IEnumerable<ICryptographicIdentity> identities)
        {
            IEnumerable<CryptographicIdentityItem> cryptographicIdentityItems = this.CreateCryptographicIdentityItems(identities);
            // New wrapper items are built for the removed identities, so removal depends on how
            // RemoveRange matches these fresh wrappers against the listed ones.
            this.ProtectedItems.RemoveRange(cryptographicIdentityItems);
        }

        void UpdateCryptographicIdentityItems(IEnumerable<ICryptographicIdentity> identities)
        {
            IEnumerable<CryptographicIdentityItem> cryptographicIdentityItems = this.CreateCryptographicIdentityItems(identities);
            // Clear followed by AddRange rebuilds the list from scratch, applying the filter again
            // to every identity.
            this.ProtectedItems.Clear();
            this.ProtectedItems.AddRange(cryptographicIdentityItems);
        }

        IEnumerable<CryptographicIdentityItem> CreateCryptographicIdentityItems(IEnumerable<ICryptographicIdentity> identities)
        {
            // The query is deferred: filtering and wrapping happen when AddRange or RemoveRange
            // enumerate it, and again on each further enumeration.
            return identities
                    .Where(identity => this.IsSupportedCryptographicIdentity(identity))
                    .Select((identity) => new CryptographicIdentityItem(identity));
        }

        /// <summary>
        /// Base rule: only user-scoped identities are listed. Platform subclasses add an issuer
        /// check on top of it.
        /// </summary>
        protected virtual bool IsSupportedCryptographicIdentity(ICryptographicIdentity identity)
        {
            return identity.SettingsScope == SettingsScope.User;
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            // The base call updates the selection first. The two commands then re-query their
            // can-execute checks, which test SelectedItem for null.
            base.OnSelectedItemChanged(eventArgs);
            this.exportCryptographicIdentityCommand.RaiseCanExecuteChanged();
            this.showCertificateCommand.RaiseCanExecuteChanged();
        }

        void OnDeleteCryptographicIdentity(CryptographicIdentityItem identity) 
        {
            // The alias goes into the warning so the user sees which identity would be deleted.
            string message = string.Format("Deleting a cryptographic identity cannot be undone. Unless you have a backup of the cryptographic identity, you will not be able to restore it and update apps already signed and published with it. Are you sure you want to delete the cryptographic identity: {0} ?", identity.Alias);
            this.MessageDisplayService.ShowMessage(message, "Delete Cryptographic Identity", MessageBoxButton.YesNo, NotificationImage.Warning)
                                .ContinueWith((task) => 
                                               {
                                                   // Only an explicit Yes removes the identity; No or
                                                   // any other result leaves it in place. The returned
                                                   // removal task is not observed here.
                                                   if (task.Result == MessageBoxResult.Yes) 
                                                   {
                                                       this.CryptographicIdentityStoreService.RemoveIdentityAsync(identity.Identity);
                                                   }
                                               });
        }

        private void OnImportCryptographicIdentityCommand() 
        {
            // Only .p12 files are offered. A null entry means no file was chosen, and nothing
            // happens.
            FileTypeFilter filter = new FileTypeFilter("Personal Information Exchange", "p12");
            IFileSystemEntry fileSystemEntry = this.FileDialogService.BrowseForSingleFile(new []{ filter });

            if (fileSystemEntry != null) 
            {
                IFileContents fileContents = fileSystemEntry.Contents;

                LoadCryptographicStoreResult loadCryptographicStoreResult;
                // The stream is disposed right after the trial load. TryImportStore and the
                // password prompt reopen the file through fileContents each time they need it.
                using(Stream storeStream = fileContents.OpenRead()) 
                {
                    // A first attempt with an empty password lets unprotected stores import
                    // without a prompt.
                    loadCryptographicStoreResult = this.LoadStore(storeStream, new SecureString());
                }

                this.TryImportStore(loadCryptographicStoreResult, fileContents);
            }
        }

        bool CanShowCertificateUI()
        {
            return this.SelectedItem != null;
        }

        void ShowCertificateUI() 
        {
            // Shows the Windows certificate dialog for the selected item's certificate. The
            // can-execute check keeps SelectedItem non-null whenever the command is enabled.
            X509Certificate2UI.DisplayCertificate(this.SelectedItem.Identity.Certificate);
        }

        private bool CanExportCryptographicIdentity() 
        {
            return this.SelectedItem != null;
        }

        private void ExportCryptographicIdentity() 
        {
            // The identity is captured now, because the selection may change while the password
            // dialog and the download run.
            ICryptographicIdentity selectedIdentity = this.SelectedItem.Identity;   
            this.PasswordDialogService.ConfirmPassword()
                .ContinueOnDefaultSchedulerWith((t) => 
                                                {
                                                    // A cancelled or faulted password confirmation ends
                                                    // the export without setting the busy state.
                                                    if (t.HasCompletedSuccessfully()) 
                                                    {
                                                        this.SetBusyIndication("Exporting");

                                                        // The confirmed password goes to the service
                                                        // together with the captured identity.
                                                        Task<Stream> downloadedTask = this.CryptographicIdentityStoreService.DownloadCryptographicIdentityAsync(selectedIdentity, t.Result);
                                                        // The last continuation sets IsBusy back to false on
                                                        // the synchronization context; its lambda ignores
                                                        // the previous task.
                                                        downloadedTask.ContinueOnDefaultSchedulerWith((tDownload) => 
                                                        {
                                                            using (Stream downloadStream = tDownload.Result) 
                                                            {
                                                                // The file name is the alias, with invalid path
                                                                // characters replaced by spaces, plus .p12. A null
                                                                // stream means the save dialog was cancelled, and
                                                                // the download is then only disposed.
                                                                Stream fileStream = this.FileDialogService.OpenWrite(PathEx.ReplaceInvalidChars(selectedIdentity.Alias, ' ') + ".p12", new FileTypeFilter("Personal Information Exchange", "p12"));
                                                            
                                                                if (fileStream != null) 
                                                                {
                                                                    // tDownload.Result is the same stream as
                                                                    // downloadStream, so the using block disposes it
                                                                    // after the copy.
                                                                    tDownload.Result.CopyTo(fileStream);
                                                                    fileStream.Dispose();
                                                                }
                                                            }
                                                        })
                                                        .ContinueOnSynchronizationContextWith(_ => this.IsBusy = false);
                                                    }
                                                });
        }

        void TryImportStore(LoadCryptographicStoreResult loadCryptographicStoreResult, IFileContents fileContents) 
        {
            // An unprotected file gives Success and is imported with an empty password. A
            // protected one gives IncorrectPassword and goes through the prompt loop. Anything
            // else, such as a file that is not PKCS#12, shows the load error.
            switch (loadCryptographicStoreResult)
            {
                case LoadCryptographicStoreResult.Success:
                    this.ImportStore(fileContents, new SecureString());
                    break;
                case LoadCryptographicStoreResult.IncorrectPassword:
                    // ImportStore receives the password that ended the prompt loop; a cancelled
                    // prompt imports nothing.
                    this.PromptForPassword(fileContents)
                        .ContinueOnSynchronizationContextWith((task) => 
                                                    {
                                                        if (task.HasCompletedSuccessfully()) 
                                                        {
                                                            this.ImportStore(fileContents, task.Result);
                                                        }
                                                    });
                    break;  
                default:
                    this.ShowCouldNotLoadMessage();
                    break;
            }
        }

        void ImportStore(IFileContents fileContents, SecureString password) 
        {
            // The busy state set here is cleared in the continuation once the service's import
            // task finishes.
            this.SetBusyIndication("Importing");

            // The stream is handed to the service and is not disposed in this method.
            Stream fileStream = fileContents.OpenRead();
            this.CryptographicIdentityStoreService.
                ImportStoreAsync(password, fileStream)
                .ContinueOnSynchronizationContextWith((task) => 
                                            {
                                                this.ClearBusyIndication();
                                                // task.Result holds the imported identities, read
                                                // after the busy state is cleared.
                                                this.ValidateCryptographicIdentities(task.Result);
                                            });
        }

        private void ValidateCryptographicIdentities(IEnumerable<ICryptographicIdentity> identities)
        {
            // If any imported identity fails this view's filter, the user is told it appears under
            // its own platform; for example, an Apple-issued identity imported from the Android
            // list triggers this. An empty result passes All and shows nothing.
            if (!identities.All(this.IsSupportedCryptographicIdentity)) 
            {
                string message = "Import complete. Your cryptographic identity is listed under its target platform.";
                string title = "Cryptographit Identity Import";
                this.MessageDisplayService.ShowMessage(message, title);
            }
        }

        void ShowCouldNotLoadMessage() 
        {
            string message = "An unexpected error arised during importing. Please input valid p12 file.";
            this.MessageDisplayService.ShowMessage(message, "Error importing");
        }

        private Task<SecureString> PromptForPassword(IFileContents fileContents) 
        {
            // Each successful prompt reloads the file with the entered password. A still-wrong
            // password calls PromptForPassword again, so the dialog repeats until the load result
            // is anything else or the user cancels. Unwrap flattens the resulting
            // Task<Task<SecureString>>.
            return this.PasswordDialogService
                .PromptPassword()
                .ContinueSynchronouslyWith((task) =>
                                            {
                                                if (task.HasCompletedSuccessfully()) 
                                                {
                                                    using (Stream storeStream = fileContents.OpenRead()) 
                                                    {
                                                        if (this.LoadStore(storeStream, task.Result) == LoadCryptographicStoreResult.IncorrectPassword) 
                                                        {
                                                            return this.PromptForPassword(fileContents);
                                                        }
                                                    }

                                                    // This is reached for any load result other than
                                                    // IncorrectPassword, including Failure, and returns
                                                    // the entered password as a completed task.
                                                    return TaskCompletionSource.New(task.Result);
                                                }
                                                else 
                                                {
                                                    // A cancelled or faulted prompt yields a cancelled
                                                    // task, which TryImportStore's continuation skips.
                                                    return TaskCompletionSource.NewCanceled<SecureString>();
                                                }
                                            })
                .Unwrap();
        }

        LoadCryptographicStoreResult LoadStore(Stream storeStream, SecureString password) 
        {
            try 
            {
                // The store is loaded only to test the file and password, then discarded; a load
                // without an exception counts as success.
                Pkcs12Store pkcs12Store = new Pkcs12Store();
                pkcs12Store.Load(storeStream, password.ConvertToUnsecureString().ToCharArray());
            }
            catch (Exception e)
            {
                // The outcome is classified by text: an exception whose message contains
                // "password" in any case counts as a wrong password, and all others count as
                // failure.
                if (e.Message.IndexOf("password", StringComparison.OrdinalIgnoreCase) > -1) 
                {
                    return LoadCryptographicStoreResult.IncorrectPassword;
                }
                else 
                {
                    return LoadCryptographicStoreResult.Failure;
                }
            }

            return LoadCryptographicStoreResult.Success;
        }
    }
}
