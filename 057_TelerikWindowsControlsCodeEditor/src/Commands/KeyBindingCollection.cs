namespace Telerik.Windows.Controls.CodeEditor.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using Telerik.Windows.Controls.CodeEditor.Extensions;

    /// <summary>
    /// Represents a collection of <see cref="InputBinding"/> objects that are associated with RadCodeEditor.
    /// </summary>
    public class KeyBindingCollection
    {
        private readonly UIElement owner;

        /// <summary>
        /// The owner's own InputBindings are read each time rather than cached, so bindings added
        /// directly to the owner also count.
        /// </summary>
        private InputBindingCollection BindingCollection
        {
            get 
            { 
                InputBindingCollection inputBindingList = this.GetInputBindings(this.owner);

                // Element.InputBindings is not expected to return null, so this branch should not
                // normally run.
                if (inputBindingList == null)
                {
                    inputBindingList = new InputBindingCollection();
                    // Adding an empty new collection to the owner changes nothing, so the returned
                    // collection is then detached from the owner.
                    this.SetInputBindings(this.owner, inputBindingList);
                }

                return inputBindingList;
            }
        }

        /// <summary>
        /// The owner is required because every operation reads or writes its InputBindings.
        /// </summary>
        internal KeyBindingCollection(UIElement owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.owner = owner;
        }

        private void SetInputBindings(UIElement element, InputBindingCollection bindingCollection)
        {
            // This appends to the existing bindings rather than replacing them, so earlier
            // bindings stay active alongside the new ones.
            element.InputBindings.AddRange(bindingCollection);
        }

        private InputBindingCollection GetInputBindings(UIElement element)
        {
            return element.InputBindings;
        }

        /// <summary>
        /// Sets the input bindings for RadCodeEditor to the specified <c>InputBindingCollection</c>.
        /// </summary>
        /// <param name="inputBindings">The input binding collection that contains the bindings.</param>
        public void SetInputBindings(InputBindingCollection inputBindings)
        {
            // A null collection is rejected here, before it reaches AddRange on the owner's
            // bindings.
            if (inputBindings == null)
            {
                throw new ArgumentNullException("inputBindings");
            }

            this.SetInputBindings(this.owner, inputBindings);
        }

        /// <summary>
        /// Adds a specified input binding to the collection.
        /// </summary>
        /// <param name="inputBinding">The input binding to add.</param>
        public void Add(InputBinding inputBinding)
        {
            this.BindingCollection.Add(inputBinding);
        }

        /// <summary>
        /// Adds a range of input bindings to the collection.
        /// </summary>
        /// <param name="inputBindings">The input bindings that will be added.</param>
        public void AddRange(IEnumerable<InputBinding> inputBindings)
        {
            // Items are added one at a time, so a failure part-way leaves the earlier items
            // registered; a null sequence throws on enumeration.
            foreach (InputBinding item in inputBindings)
            {
                this.BindingCollection.Add(item);
            }
        }

        /// <summary>
        /// Removes all input bindings from the collection.
        /// </summary>
        public void Clear()
        {
            // This removes every binding on the owner, including any not added through this class.
            this.BindingCollection.Clear();
        }

        /// <summary>
        /// Adds a command to the input binding collection.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="key">The key.</param>
        /// <param name="modifierKeys">The modifier keys.</param>
        /// <param name="commandParameter">The command parameter.</param>
        public void RegisterCommand(ICommand command, Key key, ModifierKeys modifierKeys = ModifierKeys.None, object commandParameter = null)
        {
            this.BindingCollection.RegisterCommand(command, key, modifierKeys, commandParameter);
        }

        /// <summary>
        /// Judging by its name, the extension registers the key both plainly and with Shift; only
        /// the call is shown here.
        /// </summary>
        internal void RegisterCommandOrShift(ICommand command, Key key, ModifierKeys modifierKeys = ModifierKeys.None, object commandParameter = null)
        {
            this.BindingCollection.RegisterCommandOrShift(command, key, modifierKeys, commandParameter);
        }

        internal void RegisterCommandOrShiftOrAlt(ICommand command, Key key, ModifierKeys modifierKeys = ModifierKeys.None, object commandParameter = null)
        {
            this.BindingCollection.RegisterCommandOrShiftOrAlt(command, key, modifierKeys, commandParameter);
        }

        internal void RegisterCommandWithCtrlOrApple(ICommand command, Key key, object commandParameter = null)
        {
            this.BindingCollection.RegisterCommandWithCtrlOrApple(command, key, commandParameter);
        }

        internal void RegisterCommandWithCtrlOrApplePlusShift(ICommand command, Key key, object commandParameter = null)
        {
            this.BindingCollection.RegisterCommandWithCtrlOrApplePlusShift(command, key, commandParameter);
        }

        internal void RegisterCommandWithCtrlOrApplePlusAlt(ICommand command, Key key, object commandParameter = null)
        {
            this.BindingCollection.RegisterCommandWithCtrlOrApplePlusAlt(command, key, commandParameter);
        }
    }
}
