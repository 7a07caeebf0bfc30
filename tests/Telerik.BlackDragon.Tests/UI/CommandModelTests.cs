/*
 * Checks how a CommandModel presents a Command to the UI. A command that hides while disabled
 * starts hidden, and its CanExecuteChanged reaches the model's UI command. Once that UI command is
 * asked again, the model turns visible and raises its own CanExecuteChanged once. Two smaller
 * checks cover the text shown for key bindings and for a single chord step.
 */
using System;
using System.Windows.Input;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Xunit;
using CommandModel = Telerik.BlackDragon.Client.UI.CommandModel;

namespace Telerik.BlackDragon.Tests.UI
{
    public class CommandModelTests
    {
        /// <summary>
        /// A command whose CanExecute answer is set by hand; with HideDisabled, it should show only
        /// while CanRun is true.
        /// </summary>
        private class SwitchableCommand : Command
        {
            public bool CanRun;

            public override string Identifier
            {
                get { return "Test.Switchable"; }
            }

            public override InteractionItemVisibilityBehavior VisibilityBehavior
            {
                get { return InteractionItemVisibilityBehavior.HideDisabled; }
            }

            public override bool CanExecute(object parameter)
            {
                return this.CanRun;
            }

            protected override void ExecuteCore(object parameter)
            {
            }

            public void Switch(bool canRun)
            {
                this.CanRun = canRun;
                // Raises one change per call, which the event counts below rely on.
                this.RaiseCanExecuteChanged();
            }
        }

        [Fact]
        public void HideDisabledCommandShowsOnlyWhileItCanRunAndPassesOnCanExecuteChanged()
        {
            var command = new SwitchableCommand();
            var model = new CommandModel(command);
            // CanRun still has its default of false, so the command is expected to be hidden.
            Assert.False(model.IsVisible);

            // The model's CanExecuteChanged reaches the UI command through the weak event source.
            int uiChanges = 0;
            model.Command.CanExecuteChanged += (s, e) => uiChanges++;
            command.Switch(true);
            Assert.Equal(1, uiChanges);

            // The view asks again, as WPF does on CanExecuteChanged; the model follows the answer.
            int modelChanges = 0;
            model.CanExecuteChanged += (s, e) => modelChanges++;
            Assert.True(model.Command.CanExecute(null));
            Assert.True(model.IsVisible);
            Assert.Equal(1, modelChanges);
        }

        [Fact]
        public void KeyBindingsInfoShowsAModifierPlusCommaWithOneSeparator()
        {
            // OemComma is expected to print as the comma itself, with one plus sign between the
            // modifier and the key.
            var model = new CommandModel(new SwitchableCommand { KeyBindings = new[] { "Ctrl+OemComma" } });

            Assert.Equal("Ctrl+,", model.KeyBindingsInfo);
        }

        [Fact]
        public void AChordStepWithoutModifiersPrintsItsKey()
        {
            // With no modifiers, only the bare key name is expected, with no leading plus.
            Assert.Equal("F5", new KeyChordGestureItem { Key = Key.F5 }.ToString());
        }
    }
}
