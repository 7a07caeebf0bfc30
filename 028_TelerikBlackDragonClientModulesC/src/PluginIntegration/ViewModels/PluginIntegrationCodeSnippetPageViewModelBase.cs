/*
 * Runs a wizard page that turns the project key received on navigation into a code snippet and
 * lets the user copy it. OnNavigating stores the key and, when it is non-empty, asks the subclass
 * for the snippet. Setting CodeSnippet re-evaluates the copy command, which is enabled only for a
 * non-empty snippet. Running the command copies the snippet to the clipboard and sets
 * DialogResultOnClose to true.
 */
using System.Windows;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    public abstract class PluginIntegrationCodeSnippetPageViewModelBase : ViewModelBase, INavigationViewModel
    {
        private string projectKey;
        private string codeSnippet;
        private bool? dialogResultOnClose;

        public PluginIntegrationCodeSnippetPageViewModelBase()
        {
            this.GetCodeSnippetCommand = new DelegateCommand(this.GetCodeSnippetRequested, this.CanGetCodeSnippet);
        }

        public DelegateCommand GetCodeSnippetCommand { get; private set; }

        public string ProjectKey
        {
            get { return this.projectKey; }
            set
            {
                if (this.projectKey != value)
                {
                    this.projectKey = value;
                    this.RaisePropertyChanged(nameof(this.ProjectKey));
                }
            }
        }

        public string CodeSnippet
        {
            get { return this.codeSnippet; }
            set
            {
                if (this.codeSnippet != value)
                {
                    this.codeSnippet = value;
                    this.RaisePropertyChanged(nameof(this.CodeSnippet));
                    // Without this, the command would keep the disabled state it had before the
                    // snippet arrived, even after the snippet is set.
                    this.GetCodeSnippetCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool? DialogResultOnClose
        {
            get { return this.dialogResultOnClose; }
            set
            {
                if (this.dialogResultOnClose != value)
                {
                    this.dialogResultOnClose = value;
                    this.RaisePropertyChanged(nameof(this.DialogResultOnClose));
                }
            }
        }

        public void OnNavigating(object data)
        {
            // Data that is not a string gives a null key, and then no snippet is built, so
            // CodeSnippet keeps whatever value it had before.
            this.ProjectKey = data as string;

            if (!string.IsNullOrEmpty(this.ProjectKey))
            {
                this.CodeSnippet = this.GetCodeSnippet(this.ProjectKey);
            }
        }

        protected abstract string GetCodeSnippet(string projectKey);

        private void GetCodeSnippetRequested()
        {
            // The command's can-execute check guarantees a non-empty snippet here.
            Clipboard.SetText(this.CodeSnippet);

            this.DialogResultOnClose = true;
        }

        private bool CanGetCodeSnippet()
        {
            return !string.IsNullOrEmpty(this.CodeSnippet);
        }
    }
}
