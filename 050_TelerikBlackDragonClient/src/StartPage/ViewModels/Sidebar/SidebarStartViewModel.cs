/*
 * Builds the Start section of the start-page sidebar. Its create links open the solution service's
 * new-project dialog on a Cordova or NativeScript template, and its open links run the IDE's
 * open-project command plus selected menu commands. Both lists are lazy iterators, so the menu
 * command source is asked whether each command can execute whenever OpenActions is enumerated, not
 * when it is assigned. When the source reports a can-execute change for a listed command id,
 * OpenActions gets a fresh iterator and raises a property change, so readers enumerate it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using EnvDTE80;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;

namespace Telerik.BlackDragon.Client.StartPage.ViewModels.Sidebar
{
    [Export]
    public class SidebarStartViewModel : NotificationObject
    {
        /// <summary>
        /// Appended by GetActionLink to every link name, so a caption X is shown as "X...".
        /// </summary>
        private const string ActionNameSuffix = "...";
        private const string OpenProjectCommandPath = "File.OpenProject";
        private const string TelerikTemplatesNodePath = @"Templates\Telerik\Platform\";
        private const string TelerikTemplatesNodePathVS2010 = @"Telerik\Platform\";
        private const string TelerikTemplatesHybridTemplateName = "Kendo UI Blank (JavaScript)";
        private const string TelerikTemplatesNativeScriptTemplateName = "NativeScript Blank (JavaScript)";

        private readonly string telerikTemplatesHybridAppNodePath;
        private readonly string telerikTemplatesNativeScriptAppNodePath;

        private readonly ISelnoRex selnoRex;
        private readonly Microsoft.VisualStudio.Shell.Interop.IVsSolution solutionService;

        private readonly IMenuCommandSource menuCommandSource;

        // Create new application
        public IEnumerable<ActionLink> CreateActions { get; private set; }

        private IEnumerable<ActionLink> openActions;

        // Open an app from the file system
        public IEnumerable<ActionLink> OpenActions
        {
            get { return this.openActions; }
            private set
            {
                // Reference comparison: GetOpenActions returns a new iterator object on each call,
                // so every rebuild counts as a change and raises the notification.
                if (this.openActions != value)
                {
                    this.openActions = value;
                    RaisePropertyChanged("OpenActions");
                }
            }
        }

        /// <summary>
        /// Only ids in this list can become open links, and only can-execute changes for these ids
        /// trigger a rebuild.
        /// </summary>
        private readonly IEnumerable<int> commandsToShow = new[]
        {
            325, 338,
        };

        [ImportingConstructor]
        public SidebarStartViewModel(ISelnoRex selnoRex, IMenuCommandSource menuCommandSource)
        {
            this.selnoRex = selnoRex;
            this.menuCommandSource = menuCommandSource;

            this.solutionService = this.selnoRex.GetService<Microsoft.VisualStudio.Shell.Interop.IVsSolution,
                Microsoft.VisualStudio.Shell.Interop.SVsSolution>();

            // Visual Studio major version 10 uses the shorter root. Both roots end in a backslash,
            // so Path.Combine appends the subfolder directly, giving for example
            // "Templates\Telerik\Platform\Cordova".
            var templateStartNodePath = VSEnvironment.VisualStudioVersion.MajorVersion == 10
                ? TelerikTemplatesNodePathVS2010
                : TelerikTemplatesNodePath;

            this.telerikTemplatesHybridAppNodePath = Path.Combine(templateStartNodePath, "Cordova");
            this.telerikTemplatesNativeScriptAppNodePath = Path.Combine(templateStartNodePath, "NativeScript");

            this.CreateActions = GetCreateActions();

            this.OpenActions = GetOpenActions();

            this.menuCommandSource.CommandCanExecuteChanged += this.OnMenuCommandCanExecuteChanged;
        }

        /// <summary>
        /// Lazy iterator: each enumeration creates new ActionLink and DelegateCommand objects.
        /// </summary>
        private IEnumerable<ActionLink> GetCreateActions()
        {
            yield return GetActionLink(Resources.StartPageSidebarStartCreateCordova, this.CreateCordovaApp);

            yield return GetActionLink(Resources.StartPageSidebarStartCreateNativeScript, this.CreateNativeScriptApp);
        }

        private IEnumerable<ActionLink> GetOpenActions()
        {
            yield return GetActionLink(Resources.StartPageSidebarStartOpen, this.OpenApp);

            foreach (var commandId in this.commandsToShow)
            {
                // Evaluated during enumeration, so the links reflect command state at the moment a
                // reader walks OpenActions.
                if (this.menuCommandSource.GetCommandCanExecute(commandId))
                {
                    // The foreach variable is fresh on each iteration, so each lambda captures its
                    // own commandId and runs its own command.
                    yield return GetActionLink(this.menuCommandSource.GetCommandCaption(commandId), () => this.ExecuteCommand(commandId));
                }
            }
        }

        private ActionLink GetActionLink(string name, Action value)
        {
            return new ActionLink
            {
                Name = name + ActionNameSuffix,
                Value = new DelegateCommand(value),
            };
        }

        private void CreateCordovaApp()
        {
            // Expands the template node and selects the named template in the new-project dialog;
            // the final argument is reserved and passed as 0.
            this.solutionService.CreateNewProjectViaDlg(this.telerikTemplatesHybridAppNodePath, TelerikTemplatesHybridTemplateName, 0);
        }

        private void CreateNativeScriptApp()
        {
            this.solutionService.CreateNewProjectViaDlg(this.telerikTemplatesNativeScriptAppNodePath, TelerikTemplatesNativeScriptTemplateName, 0);
        }

        private void OpenApp()
        {
            // Runs the IDE's File.OpenProject command with no arguments, the same as choosing it
            // from the menu.
            this.selnoRex.DTE.ExecuteCommand(OpenProjectCommandPath, string.Empty);
        }

        private void ExecuteCommand(int commandId)
        {
            this.menuCommandSource.ExecuteCommand(commandId);
        }

        private void OnMenuCommandCanExecuteChanged(object sender, MenuCommandEventArgs eventArgs)
        {
            // Changes for other commands cannot add or remove a link here, so they leave the list
            // untouched.
            if (!this.commandsToShow.Contains(eventArgs.Metadata.CommandId))
            {
                return;
            }

            this.OpenActions = GetOpenActions();
        }
    }
}
