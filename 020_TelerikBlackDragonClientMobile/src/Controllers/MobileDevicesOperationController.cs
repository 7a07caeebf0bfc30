/*
 * Reports remote storage activity for mobile applications to an output writer. When the storage
 * service announces a registered storage, the controller writes an attached line and uses Rx to
 * subscribe to that storage's completed and failed operation events. It keeps one combined
 * subscription per application in a concurrent dictionary. Unregistration writes a detached line,
 * then removes and disposes that entry, which detaches the handlers from the storage. A failed
 * operation is reported first and then the application's storage is unregistered through the
 * service.
 */
namespace Telerik.BlackDragon.Client.Mobile.Controllers
{
    using System;
    using System.Collections.Concurrent;
    using System.ComponentModel.Composition;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

    using Telerik.BlackDragon.Client.IO;
    using Telerik.BlackDragon.Client.Mobile.Properties;
    using Telerik.BlackDragon.Client.Services;

    internal class MobileDevicesOperationController : IController
    {
        private readonly IMobileDevicesStorageService storageService;
        private readonly IOutputWriter outputWriter;
        /// <summary>
        /// Keyed by application and holding at most one combined subscription per key, so TryAdd
        /// and TryRemove below are the only points where subscriptions enter or leave.
        /// </summary>
        private readonly ConcurrentDictionary<IMobileApplication, IDisposable> eventSubscriptions;

        [ImportingConstructor]
        public MobileDevicesOperationController(IMobileDevicesStorageService storageService, IOutputWriter outputWriter)
        {
            this.storageService = storageService;
            this.outputWriter = outputWriter;
            this.eventSubscriptions = new ConcurrentDictionary<IMobileApplication, IDisposable>();

            // Only registrations raised after these handlers are attached are seen; storages
            // registered earlier get no attached line and no operation subscription from this
            // controller.
            this.storageService.StorageRegistered += this.OnStorageRegistered;
            this.storageService.StorageUnregistered += this.OnStorageUnregistered;
        }

        private void OnStorageRegistered(object sender, RemoteStorageEventArgs eventArgs)
        {
            // The attached line is written before subscribing, so it precedes any operation line
            // from this storage; operations finishing before the subscription exists are not
            // reported.
            this.OutputStorageAttached(eventArgs.MobileApplication);
            this.RegisterOperationEvents(eventArgs.MobileApplication, eventArgs.RemoteStorage);
        }

        private void OnStorageUnregistered(object sender, RemoteStorageEventArgs eventArgs)
        {
            this.OutputStorageDetached(eventArgs.MobileApplication);
            this.UnregisterOperationEvents(eventArgs.MobileApplication);
        }

        private void RegisterOperationEvents(IMobileApplication mobileApplication, IRemoteStorage remoteStorage)
        {
            // The subscription is built before the add attempt. If the application already has an
            // entry, as with a duplicate registration, TryAdd fails and the new subscription is
            // disposed at once. Only the first storage's events stay reported and the extra
            // handlers are removed again.
            var eventSubscription = this.SubscribeOperationEvents(mobileApplication, remoteStorage);

            if (!this.eventSubscriptions.TryAdd(mobileApplication, eventSubscription))
            {
                eventSubscription.Dispose();
            }
        }

        private void UnregisterOperationEvents(IMobileApplication mobileApplication)
        {
            IDisposable eventSubscription;
            // An application with no entry, never registered or already removed, makes this a
            // no-op, so repeated unregistration does nothing.
            if (this.eventSubscriptions.TryRemove(mobileApplication, out eventSubscription))
            {
                eventSubscription.Dispose();
            }
        }

        private IDisposable SubscribeOperationEvents(IMobileApplication mobileApplication, IRemoteStorage remoteStorage)
        {
            // Both event subscriptions for one storage are gathered so a single dictionary entry
            // covers them.
            IDisposable[] eventSubscriptions =
            {
                this.SubscribeOperationCompleted(mobileApplication, remoteStorage),
                this.SubscribeOperationFailed(mobileApplication, remoteStorage)
            };

            // Disposing the composite disposes both inner subscriptions together, which detaches
            // both handlers from the storage.
            return new CompositeDisposable(eventSubscriptions);
        }

        private IDisposable SubscribeOperationCompleted(IMobileApplication mobileApplication, IRemoteStorage remoteStorage)
        {
            // FromEventPattern attaches the handler when Subscribe runs and removes it when the
            // returned subscription is disposed. The application is captured in the closure
            // because the event arguments carry only the operation.
            return
                Observable
                    .FromEventPattern<RemoteOperationEventArgs>(
                        eventHandler => remoteStorage.RemoteStorageOperationCompleted += eventHandler,
                        eventHandler => remoteStorage.RemoteStorageOperationCompleted -= eventHandler)
                    .Subscribe(
                        eventPattern =>
                        this.OutputOperationCompleted(mobileApplication, eventPattern.EventArgs.Operation));
        }

        private IDisposable SubscribeOperationFailed(IMobileApplication mobileApplication, IRemoteStorage remoteStorage)
        {
            // Same pattern as the completed subscription, but the error arguments also supply the
            // exception passed on for reporting.
            return
                Observable
                    .FromEventPattern<RemoteOperationErrorEventArgs>(
                        eventHandler => remoteStorage.RemoteStorageOperationFailed += eventHandler,
                        eventHandler => remoteStorage.RemoteStorageOperationFailed -= eventHandler)
                    .Subscribe(
                        eventPattern =>
                        this.HandleOperationFailed(mobileApplication, eventPattern.EventArgs.Operation, eventPattern.EventArgs.Exception));
        }

        private void HandleOperationFailed(IMobileApplication mobileApplication, RemoteStorageOperation remoteOperation, Exception storageException)
        {
            // The failure is written before unregistering. If the service raises
            // StorageUnregistered synchronously, the detached line follows the failure lines, and
            // this subscription is disposed from inside its own callback.
            this.OutputOperationFailed(mobileApplication, remoteOperation, storageException);

            this.storageService.UnregisterStorage(mobileApplication);
        }

        private void OutputStorageAttached(IMobileApplication mobileApplication)
        {
            var mobileDevice = mobileApplication.Device;
            // The device display name and then the application identifier fill the resource's
            // placeholders; the detached line uses the same order.
            this.outputWriter.WriteLine(Resources.StorageAttached, mobileDevice.DisplayName, mobileApplication.Identifier);
        }

        private void OutputStorageDetached(IMobileApplication mobileApplication)
        {
            var mobileDevice = mobileApplication.Device;
            this.outputWriter.WriteLine(Resources.StorageDetached, mobileDevice.DisplayName, mobileApplication.Identifier);
        }

        private void OutputOperationCompleted(IMobileApplication mobileApplication, RemoteStorageOperation remoteOperation)
        {
            var mobileDevice = mobileApplication.Device;
            var source = remoteOperation.Source;
            var target = remoteOperation.Target;
            var operation = remoteOperation.Type;

            // Operation types without a case write nothing, since there is no default branch.
            switch (operation)
            {
                case RemoteStorageOperationType.Save:
                    {
                        this.outputWriter.WriteLine(Resources.SaveCompleted, source.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                    break;
                case RemoteStorageOperationType.Delete:
                    {
                        this.outputWriter.WriteLine(Resources.DeleteCompleted, source.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                    break;
                case RemoteStorageOperationType.Rename:
                {
                    // A rename that keeps the display name is reported as a move, with full paths
                    // instead of names. For example, a.txt moved into another folder keeps the
                    // name a.txt and gives MoveCompleted with both paths, while a.txt to b.txt
                    // gives RenameCompleted.
                    if (source.DisplayName == target.DisplayName)
                    {
                        this.outputWriter.WriteLine(Resources.MoveCompleted, source.Path, target.Path, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                    else
                    {
                        this.outputWriter.WriteLine(Resources.RenameCompleted, source.DisplayName, target.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                }
                    break;
                case RemoteStorageOperationType.Create:
                    {
                        this.outputWriter.WriteLine(Resources.CreateCompleted, source.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                    break;
                // Copy names both source and target, like rename, because both items exist
                // afterwards.
                case RemoteStorageOperationType.Copy:
                    {
                        this.outputWriter.WriteLine(Resources.CopyCompleted, source.DisplayName, target.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                    break;
            }
        }

        private void OutputOperationFailed(IMobileApplication mobileApplication, RemoteStorageOperation remoteOperation, Exception storageException)
        {
            var mobileDevice = mobileApplication.Device;
            var source = remoteOperation.Source;
            var target = remoteOperation.Target;
            var operation = remoteOperation.Type;

            // Mirrors the completed switch, including the move-versus-rename test, but uses the
            // failure resources.
            switch (operation)
            {
                case RemoteStorageOperationType.Save:
                    {
                        this.outputWriter.WriteLine(Resources.SaveFailed, source.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                    break;
                case RemoteStorageOperationType.Delete:
                    {
                        this.outputWriter.WriteLine(Resources.DeleteFailed, source.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                    break;
                case RemoteStorageOperationType.Rename:
                    {
                        if (source.DisplayName == target.DisplayName)
                        {
                            this.outputWriter.WriteLine(Resources.MoveFailed, source.Path, target.Path, mobileDevice.DisplayName, mobileApplication.Identifier);
                        }
                        else
                        {
                            this.outputWriter.WriteLine(Resources.RenameFailed, source.DisplayName, target.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                        }
                    }
                    break;
                case RemoteStorageOperationType.Create:
                    {
                        this.outputWriter.WriteLine(Resources.CreateFailed, source.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                    break;
                case RemoteStorageOperationType.Copy:
                    {
                        this.outputWriter.WriteLine(Resources.CopyFailed, source.DisplayName, target.DisplayName, mobileDevice.DisplayName, mobileApplication.Identifier);
                    }
                    break;
            }

            // The exception message is written after the operation line in every case. For a type
            // without a case, it is the only line written.
            this.outputWriter.WriteLine(storageException.Message);
        }
    }
}
