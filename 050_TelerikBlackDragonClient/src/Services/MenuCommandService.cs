/*
 * Wraps each MEF-imported menu command in a proxy, registers it with the host's menu command
 * service and keeps the proxies by command id, so that callers can execute, query or caption a
 * command by id. Once imports are satisfied, the proxies are built and the service starts
 * listening to the interaction context; each condition change re-evaluates whether every
 * registered command is supported. The proxies' executing, executed and can-execute-changed events
 * are re-raised from this service with the service as sender, so listeners subscribe once here
 * rather than per command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Helpers;
using MenuCommand = System.ComponentModel.Design.MenuCommand;

namespace Telerik.BlackDragon.Client.Services
{
    [Export]
    [Export(typeof(IMenuCommandSource))]
    public class MenuCommandService : IMenuCommandSource, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Keyed by the CommandId read from each command's metadata; entries are added only in
        /// RegisterImportedCommands.
        /// </summary>
        private readonly IDictionary<int, MenuCommandProxy> commandProxies;

        public MenuCommandService()
        {
            this.commandProxies = new Dictionary<int, MenuCommandProxy>();
        }

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        [Import]
        public IInteractionContext InteractionContext { get; set; }

        [ImportMany]
        public IEnumerable<Lazy<MenuCommandBase, IDictionary<string, object>>> CommandImports { get; set; }

        public event EventHandler<CancelMenuCommandEventArgs> CommandExecuting;
        public event EventHandler<MenuCommandEventArgs> CommandExecuted;
        public event EventHandler<MenuCommandEventArgs> CommandCanExecuteChanged;

        public void OnImportsSatisfied()
        {
            // Proxies must exist before the condition subscription, because the condition handler
            // only updates proxies that are already in the dictionary.
            this.RegisterImportedCommands();
            this.SubscribeInteractionEvents();
        }

        public void ExecuteCommand(int commandId)
        {
            MenuCommandProxy commandProxy;
            // An id with no registered proxy does nothing.
            if (this.commandProxies.TryGetValue(commandId, out commandProxy))
            {
                commandProxy.ExecuteCommand();
            }
        }

        public bool GetCommandCanExecute(int commandId)
        {
            MenuCommandProxy commandProxy;
            // An unknown id reports false, so that command is treated as not executable.
            return this.commandProxies.TryGetValue(commandId, out commandProxy) && commandProxy.CanExecute();
        }

        public string GetCommandCaption(int commandId)
        {
            MenuCommandProxy commandProxy;
            if (this.commandProxies.TryGetValue(commandId, out commandProxy))
            {
                return commandProxy.GetCaption();
            }

            // An unknown id yields an empty caption rather than null.
            return string.Empty;
        }

        private void RegisterImportedCommands()
        {
            var menuCommandService = this.SelnoRex.GetService<System.ComponentModel.Design.IMenuCommandService>();

            foreach (var commandImport in this.CommandImports)
            {
                var command = commandImport.Value;
                var properties = commandImport.Metadata;

                var metadataView = properties.ToMetadataView<IMenuCommandMetadata>();
                var commandProxy = new MenuCommandProxy(command, metadataView);
                // Support is decided by the interaction context from the raw metadata dictionary,
                // and it is reassigned on every condition change.
                commandProxy.IsSupported = this.IsCommandSupported(properties);
                commandProxy.Executing += this.OnCommandExecuting;
                commandProxy.Executed += this.OnCommandExecuted;
                commandProxy.CanExecuteChanged += this.OnCommandCanExecuteChanged;
                menuCommandService.AddCommand(commandProxy);
                var commandId = metadataView.CommandId;
                // Dictionary.Add throws on a duplicate CommandId, so every imported command needs
                // a distinct id.
                this.commandProxies.Add(commandId, commandProxy);
            }
        }

        private void SubscribeInteractionEvents()
        {
            this.InteractionContext.ConditionChanged += this.OnInteractionConditionChanged;
        }

        private void OnInteractionConditionChanged(object sender, EventArgs eventArgs)
        {
            this.UpdateCommandsStatus();
        }

        private void UpdateCommandsStatus()
        {
            // Iterates the imports rather than the dictionary, recomputing each command's id from
            // its metadata to find the matching proxy.
            foreach (var commandImport in this.CommandImports)
            {
                var properties = commandImport.Metadata;
                var metadataView = properties.ToMetadataView<IMenuCommandMetadata>();
                var commandId = metadataView.CommandId;

                MenuCommandProxy commandProxy;
                // Commands whose id is not in the dictionary are skipped, not added.
                if (!this.commandProxies.TryGetValue(commandId, out commandProxy))
                {
                    continue;
                }

                commandProxy.IsSupported = this.IsCommandSupported(properties);
            }
        }

        private bool IsCommandSupported(IDictionary<string, object> commandProperties)
        {
            return this.InteractionContext.IsSupported(commandProperties);
        }

        private void OnCommandExecuting(object sender, CancelMenuCommandEventArgs eventArgs)
        {
            EventHelper.RaiseEvent(this, this.CommandExecuting, eventArgs);
        }

        private void OnCommandExecuted(object sender, MenuCommandEventArgs eventArgs)
        {
            EventHelper.RaiseEvent(this, this.CommandExecuted, eventArgs);
        }

        private void OnCommandCanExecuteChanged(object sender, MenuCommandEventArgs eventArgs)
        {
            EventHelper.RaiseEvent(this, this.CommandCanExecuteChanged, eventArgs);
        }
    }
}
