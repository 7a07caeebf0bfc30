/*
 * Holds the state of a simulated notification dialog for a view to bind: title, message, prompt
 * text, button labels and an opt-out flag. It reports how the dialog closed through the Dismissed
 * event. A caller first fills the properties with InitializeNotificationDialog. The view then
 * executes DismissCommand with the clicked button's label, and OnDismissed turns that label into a
 * one-based index paired with the current prompt text. Cancel raises the same event with a
 * canceled result instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.Properties;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    [Export]
    public class NotificationDialogViewModel : ViewModelBase
    {
        private string title;
        private string message;
        private string promptBoxText;
        private bool isPrompt;
        private bool disableNotifications;
        private IList<string> buttonLabels;
        /// <summary>
        /// Created once in the constructor and bound to OnDismissed; the command parameter is the
        /// label of the button that was pressed.
        /// </summary>
        private readonly DelegateCommand<string> dismissCommand;

        /// <summary>
        /// Raised both for a button dismissal and for Cancel; with no subscribers the result is
        /// dropped.
        /// </summary>
        public event EventHandler<EventArgs<NotificationDialogResult>> Dismissed;
        
        public DelegateCommand<string> DismissCommand
        {
            get { return this.dismissCommand; }
        }

        public bool IsPrompt
        {
            get { return this.isPrompt; }
            set
            {
                if (this.isPrompt != value)
                {
                    this.isPrompt = value;
                    this.RaisePropertyChanged(() => this.IsPrompt);
                }
            }
        }

        public string Title
        {
            get { return this.title; }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged(() => this.Title);
                }
            }
        }

        public string Message
        {
            get { return this.message; }
            set
            {
                if (this.message != value)
                {
                    this.message = value;
                    this.RaisePropertyChanged(() => this.Message);
                }
            }
        }

        public string PromptBoxText
        {
            get { return this.promptBoxText; }
            set
            {
                if (this.promptBoxText != value)
                {
                    this.promptBoxText = value;
                    this.RaisePropertyChanged(() => this.PromptBoxText);
                }
            }
        }

        public bool DisableNotifications
        {
            get { return this.disableNotifications; }
            set
            {
                if (this.disableNotifications != value)
                {
                    this.disableNotifications = value;
                    this.RaisePropertyChanged(() => this.DisableNotifications);
                }
            }
        }

        /// <summary>
        /// Comes straight from the resources and has no setter, so it never raises a change
        /// notification.
        /// </summary>
        public string DisableNotificationsMessage
        {
            get { return Resources.NotificationsDisable; }
        }

        public IList<string> ButtonLabels
        {
            get { return this.buttonLabels; }
            set
            {
                if (this.buttonLabels != value)
                {
                    this.buttonLabels = value;
                    this.RaisePropertyChanged(() => this.ButtonLabels);
                }
            }
        }

        public NotificationDialogViewModel()
        {
            this.dismissCommand = new DelegateCommand<string>(this.OnDismissed);
        }

        /// <summary>
        /// Because of params, labels can be passed as separate strings; with none, an empty array
        /// is stored and every dismissal yields ButtonIndex 0.
        /// </summary>
        public void InitializeNotificationDialog(string title, string message, string promptBoxText, bool isPrompt, params string[] buttonLabels)
        {
            this.InitializeNotificationDialogCore(title, message, promptBoxText, isPrompt, buttonLabels);
        }

        public void Cancel()
        {
            var result = new NotificationDialogResult();
            result.SetCanceled();
            this.RaiseDismissed(result);
        }

        private void InitializeNotificationDialogCore(string title, string message, string promptBoxText, bool isPrompt, params string[] buttonLabels)
        {
            this.IsPrompt = isPrompt;
            this.Title = title;
            this.Message = message;
            this.PromptBoxText = promptBoxText;
            // The setter compares list references, not contents, so passing the same array
            // instance again raises no notification.
            this.ButtonLabels = buttonLabels;
        }

        private void OnDismissed(string buttonLabel)
        {
            // Needs the labels set by InitializeNotificationDialog first. IndexOf gives -1 for an
            // unknown label, which becomes ButtonIndex 0. For labels {"OK","Cancel"}, "Cancel"
            // gives 1 + 1 = 2.
            var dismissedButtonIndex = this.buttonLabels.IndexOf(buttonLabel);
            // The prompt text is always copied into the result, even when the dialog is not a
            // prompt.
            var result = new NotificationDialogResult { ButtonIndex = dismissedButtonIndex + 1, Message = this.PromptBoxText };

            RaiseDismissed(result);
        }

        private void RaiseDismissed(NotificationDialogResult result)
        {
            // Copying the delegate to a local keeps an unsubscribe between the null check and the
            // call from leaving a null to invoke.
            var handler = this.Dismissed;
            if (handler != null)
            {
                handler(this, new EventArgs<NotificationDialogResult>(result));
            }
        }
    }
}
