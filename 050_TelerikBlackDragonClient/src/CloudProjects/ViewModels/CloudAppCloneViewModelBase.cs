/*
 * Shared dialog logic for cloning a repository: it validates the remote URL, uses ShouldClone to
 * decide whether the command clones or just closes, and runs the subclass's CloneCoreAsync in a
 * retry loop. Outcomes are reported only by setting DialogResult through the imported
 * SynchronizationContext: true on success or when no clone is requested, false on cancellation or
 * error. Any failure other than a cancellation or an authorization failure is logged and shown to
 * the user before the dialog result is set to false.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.VersionControl.Helpers;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.CloudProjects.ViewModels
{
    public abstract class CloudAppCloneViewModelBase : ViewModelBase
    {
        private readonly DelegateCommand cloneCommand;
        private string remoteUrl;
        private bool shouldClone;
        private bool? dialogResult;

        protected CloudAppCloneViewModelBase()
        {
            this.cloneCommand = new DelegateCommand(ExecuteCloneCommand, CanExecuteCloneCommand);
        }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Each change revalidates the URL and re-evaluates CloneCommand, because HasErrors decides
        /// whether the command is available.
        /// </summary>
        [CustomValidation(typeof(CloudAppCloneViewModelBase), "ValidateRemoteUrl")]
        public string RemoteUrl
        {
            get
            {
                return this.remoteUrl;
            }
            set
            {
                if (this.remoteUrl != value)
                {
                    this.remoteUrl = value;
                    ValidateAndRaisePropertyChanged(value);
                    RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// When false, the command closes the dialog without cloning, so errors in the URL are
        /// ignored.
        /// </summary>
        public bool ShouldClone
        {
            get
            {
                return this.shouldClone;
            }
            set
            {
                if (this.shouldClone != value)
                {
                    this.shouldClone = value;
                    this.RaisePropertyChanged("ShouldClone");
                    RaiseCanExecuteChanged();
                }
            }
        }

        public bool? DialogResult
        {
            get
            {
                return this.dialogResult;
            }
            set
            {
                if (this.dialogResult != value)
                {
                    this.dialogResult = value;
                    this.RaisePropertyChanged("DialogResult");
                }
            }
        }

        public ICommand CloneCommand
        {
            get
            {
                return this.cloneCommand;
            }
        }

        /// <summary>
        /// Static so the CustomValidation attribute can call it. Whitespace-only input counts as
        /// missing, so "  " gives MissingRepositoryUrl rather than InvalidRepositoryUrl.
        /// </summary>
        public static ValidationResult ValidateRemoteUrl(string remoteUrl)
        {
            if (String.IsNullOrWhiteSpace(remoteUrl))
            {
                return new ValidationResult(Resources.MissingRepositoryUrl);
            }

            if (!RepositoryHelper.IsValidRepositoryUrl(remoteUrl))
            {
                return new ValidationResult(Resources.InvalidRepositoryUrl);
            }

            return ValidationResult.Success;
        }

        private void RaiseCanExecuteChanged()
        {
            this.cloneCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Validation blocks the command only when cloning is requested; with ShouldClone false and
        /// an empty URL, the command still runs.
        /// </summary>
        private bool CanExecuteCloneCommand()
        {
            return !ShouldClone || !HasErrors;
        }

        private void ExecuteCloneCommand()
        {
            // The clone task is started without being awaited, and its outcome arrives later
            // through DialogResult.
            if (ShouldClone)
            {
                CloneAsync();
            }
            else
            {
                UpdateDialogResult(true);
            }
        }

        private async Task CloneAsync()
        {
            // An authorization failure sets retry, and the loop calls CloneCoreAsync again; every
            // other outcome ends the loop after one pass.
            bool retry;
            do
            {
                retry = false;
                try
                {
                    await CloneCoreAsync();
                    UpdateDialogResult(true);
                }
                catch (OperationCanceledException)
                {
                    UpdateDialogResult(false);
                }
                catch (global::Telerik.BlackDragon.Common.Data.VersionControlService.NotAuthorizedException)
                {
                    retry = true;
                }
                catch (Exception exception)
                {
                    HandleCloneError(exception);
                    UpdateDialogResult(false);
                }
            }
            while (retry);
        }

        protected abstract Task CloneCoreAsync();
        
        /// <summary>
        /// Posting keeps the DialogResult change notification on the imported context rather than
        /// on whatever thread the await resumed on.
        /// </summary>
        private void UpdateDialogResult(bool? dialogResult)
        {
            this.SynchronizationContext.Post(() => { this.DialogResult = dialogResult; });
        }

        private void HandleCloneError(Exception exception)
        {
            // The exception is logged before the message is shown, and its Message is formatted
            // into CloneErrorMessage.
            this.Logger.LogException(exception);

            this.MessageDisplayService.ShowErrorMessage(string.Format(Resources.CloneErrorMessage, exception.Message), Resources.CloneErrorCaption);
        }
    }
}
