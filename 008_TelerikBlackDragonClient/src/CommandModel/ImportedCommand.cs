/*
 * Adapts a command exported through MEF into a Command. Metadata properties forward to the
 * export's metadata view, while execution and CanExecute forward to the wrapped CommandBase. The
 * wrapper subscribes to the wrapped command's Executed and CanExecuteChanged events and re-raises
 * them as its own, so listeners attach only to the wrapper. Executing is still raised by the
 * wrapper before each call, so cancellation works as it does for other commands.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.CommandModel
{
    internal class ImportedCommand : Command
    {
        /// <summary>
        /// The exported instance that does the actual work; its events are forwarded, and the
        /// instance is never replaced.
        /// </summary>
        private readonly CommandBase command;
        private readonly ICommandMetadata metadata;

        public override string Identifier
        {
            get
            {
                return this.metadata.Identifier;
            }
        }
        public override string Text
        {
            get
            {
                return this.metadata.Text;
            }
        }
        public override string ToolTip
        {
            get
            {
                return this.metadata.ToolTip;
            }
        }
        public override string ImageUri
        {
            get
            {
                return this.metadata.ImageUri;
            }
        }
        public override string CommandTargetName
        {
            get
            {
                return this.metadata.CommandTargetName;
            }
        }
        public override bool TrackUsage
        {
            get
            {
                return this.metadata.TrackUsage;
            }
        }
        public override string TrackCategory
        {
            get
            {
                return this.metadata.TrackCategory;
            }
        }

        public override InteractionItemVisibilityBehavior VisibilityBehavior
        {
            get
            {
                return this.metadata.VisibilityBehavior;
            }
        }
        public override IEnumerable<string> ParentGroups
        {
            get
            {
                return this.metadata.ParentGroups;
            }
        }
        public override IEnumerable<string> ItemsAfter
        {
            get
            {
                return this.metadata.ItemsAfter;
            }
        }
        public override IEnumerable<string> ItemsBefore
        {
            get
            {
                return this.metadata.ItemsBefore;
            }
        }

        public ImportedCommand(CommandBase command, ICommandMetadata metadata)
        {
            this.command = command;
            this.metadata = metadata;
            this.command.Executed += this.OnExecuted;
            this.command.CanExecuteChanged += this.OnCanExecuteChanged;
            // Copies the bindings once; Command.KeyBindings turns a null list into an empty
            // sequence.
            this.KeyBindings = this.metadata.KeyBindings;
        }

        public static ImportedCommand FromImport(Lazy<CommandBase, IDictionary<string, object>> import)
        {
            // Reading import.Value creates the exported command instance at this point.
            return new ImportedCommand(import.Value, import.Metadata.ToMetadataView<ICommandMetadata>());
        }

        /// <summary>
        /// Calls ExecuteCore directly instead of base.Execute, so the run goes to the wrapped
        /// command and its Executed event reaches listeners through OnExecuted.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (this.RaiseExecuting())
            {
                this.ExecuteCore(parameter);
            }
        }

        /// <summary>
        /// The answer comes entirely from the wrapped command.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return this.command.CanExecute(parameter);
        }

        protected override void ExecuteCore(object parameter)
        {
            this.command.Execute(parameter);
        }

        /// <summary>
        /// Both handlers re-raise the wrapped command's notifications as this wrapper's own events.
        /// </summary>
        private void OnCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            this.RaiseCanExecuteChanged();
        }
        private void OnExecuted(object sender, EventArgs eventArgs)
        {
            this.RaiseExecuted();
        }
    }
}
