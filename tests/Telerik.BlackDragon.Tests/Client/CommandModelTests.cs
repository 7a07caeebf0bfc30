/*
 * Composes the command service from the core assembly's parts plus one exported test command. It
 * then checks that the command lands in its menu group and that a CommandExecuting handler can
 * cancel it. OpenCommand counts runs in a static field shared by every test, so each test reads
 * the count before executing and compares against that value.
 */
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Services;
using Xunit;

namespace Telerik.BlackDragon.Tests.Client
{
    public class CommandModelTests
    {
        /// <summary>
        /// Places the command in the HeaderMenuAdd group, which the first test expects to sit
        /// inside the HeaderMenu group.
        /// </summary>
        [CommandExport("Test.Open", new[] { "HeaderMenuAdd" }, Text = "Open")]
        public class OpenCommand : ParameterlessCommandBase
        {
            public static int Runs;

            protected override void ExecuteCore()
            {
                Runs++;
            }
        }

        private static ICommandService Compose()
        {
            // The command service is composed as the program composes it: from the core's own
            // parts (built-in groups, interaction context) and an exported command.
            var catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(ICommandService).Assembly),
                new TypeCatalog(typeof(OpenCommand)));
            // Each call builds a new container, so each test gets its own service and a handler
            // attached in one test cannot reach the other.
            return new CompositionContainer(catalog).GetExportedValue<ICommandService>();
        }

        [Fact]
        public void ExportedCommandsAreRegisteredInTheirGroupsAndRun()
        {
            var service = Compose();

            var command = service.Commands.Single(c => c.Identifier == "Test.Open");
            var group = service.CommandGroups.Single(g => g.Identifier == CommandGroup.Identifiers.HeaderMenuAdd);

            Assert.Equal("Open", command.Text);
            Assert.Contains(command, group.OfType<Command>());
            Assert.Contains(group, service.CommandGroups.Single(g => g.Identifier == CommandGroup.Identifiers.HeaderMenu).OfType<CommandGroup>());

            var runs = OpenCommand.Runs;
            command.Execute(null);
            Assert.Equal(runs + 1, OpenCommand.Runs);
        }

        [Fact]
        public void ACommandVetoedWhileExecutingDoesNotRun()
        {
            var service = Compose();
            // Setting Cancel vetoes the run, so the count must stay the same.
            service.CommandExecuting += (sender, args) => args.Cancel = true;

            var runs = OpenCommand.Runs;
            service.Commands.Single(c => c.Identifier == "Test.Open").Execute(null);

            Assert.Equal(runs, OpenCommand.Runs);
        }
    }
}
