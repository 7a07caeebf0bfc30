/*
 * Composes the real menu command service and interaction context with two test commands and one
 * predicate, then checks what reaches a recording IDE menu service. Resolving IMenuCommandSource
 * makes the service register the commands with MenuService. Each registered MenuCommand is then
 * invoked the way the IDE would invoke it. The test reads back the ids, the Enabled flags and the
 * run counters of the exported command instances. SignedOut supports a command only when its
 * RequiresAuthentication metadata is false, so 4242 runs once and 4243 stays disabled with zero
 * runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Design;
using System.Linq;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Services;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// Every [MenuCommand] export reaches the IDE's menu service under its id, and runs when the
    /// IDE invokes it only while the interaction predicates support it.
    /// </summary>
    public class MenuCommandRoutingTests
    {
        /// <summary>
        /// RequiresAuthentication is left unset, so SignedOut supports this command; Runs counts
        /// how many times the IDE's invocation reached Execute.
        /// </summary>
        [MenuCommand(4242)]
        public class OpenCommand : MenuCommandBase
        {
            public int Runs { get; private set; }

            public override void Execute() => this.Runs++;
        }

        /// <summary>
        /// RequiresAuthentication = true makes SignedOut's IsSupported return false, so the test
        /// expects this command disabled and never run.
        /// </summary>
        [MenuCommand(4243, RequiresAuthentication = true)]
        public class SignedInCommand : MenuCommandBase
        {
            public int Runs { get; private set; }

            public override void Execute() => this.Runs++;
        }

        [Export(typeof(IInteractionPredicate))]
        public class SignedOut : IInteractionPredicate
        {
            public event EventHandler ConditionChanged;

            /// <summary>
            /// The cast requires every command's metadata to carry a RequiresAuthentication entry;
            /// a missing key would throw KeyNotFoundException instead of answering.
            /// </summary>
            public bool IsSupported(IDictionary<string, object> metadata) => !(bool)metadata["RequiresAuthentication"];
        }

        /// <summary>
        /// Records added commands and nothing more; each other method throws, so the test fails if
        /// the composed service calls anything beyond AddCommand.
        /// </summary>
        internal class MenuService : IMenuCommandService
        {
            public List<MenuCommand> Commands { get; } = new List<MenuCommand>();

            public DesignerVerbCollection Verbs => null;

            public void AddCommand(MenuCommand command) => this.Commands.Add(command);

            public void AddVerb(DesignerVerb verb) => throw new NotSupportedException();

            public MenuCommand FindCommand(CommandID commandID) => throw new NotSupportedException();

            public bool GlobalInvoke(CommandID commandID) => throw new NotSupportedException();

            public void RemoveCommand(MenuCommand command) => throw new NotSupportedException();

            public void RemoveVerb(DesignerVerb verb) => throw new NotSupportedException();

            public void ShowContextMenu(CommandID menuID, int x, int y) => throw new NotSupportedException();
        }

        [Fact]
        public void TheIdeRunsTheCommandsThatThePredicatesSupport()
        {
            // The context type is looked up by its full name in the assembly that declares
            // IInteractionContext; throwOnError true fails the test at once if the name does not
            // resolve.
            var interactionContext = typeof(IInteractionContext).Assembly.GetType("Telerik.BlackDragon.Client.ComponentModel.InteractionContext", true);
            var catalog = new TypeCatalog(typeof(Telerik.BlackDragon.Client.Services.MenuCommandService), interactionContext, typeof(OpenCommand), typeof(SignedInCommand), typeof(SignedOut));
            using (var container = new CompositionContainer(catalog))
            {
                var menuService = new MenuService();
                // The package export maps IMenuCommandService to the recording MenuService.
                container.ComposeExportedValue<ISelnoRex>(new TestPackage { { typeof(IMenuCommandService), menuService } });

                // The returned value is not needed; resolving it composes the menu command
                // service, and the test expects that to register both commands with MenuService.
                container.GetExportedValue<IMenuCommandSource>();
                foreach (var command in menuService.Commands)
                {
                    // Only a command that the predicates support should get from Invoke through to
                    // Execute.
                    command.Invoke();
                }

                // ToDictionary throws on a duplicate key, so two commands registered under one id
                // fail here.
                var commands = menuService.Commands.ToDictionary(command => command.CommandID.ID);
                Assert.Equal(new[] { 4242, 4243 }, commands.Keys.OrderBy(id => id));
                Assert.True(commands[4242].Enabled);
                Assert.False(commands[4243].Enabled);
                // The counters are read from the container's instances, so this relies on those
                // being the same objects the menu commands ran.
                var exported = container.GetExportedValues<MenuCommandBase>().ToArray();
                Assert.Equal(1, exported.OfType<OpenCommand>().Single().Runs);
                Assert.Equal(0, exported.OfType<SignedInCommand>().Single().Runs);
            }
        }
    }
}
