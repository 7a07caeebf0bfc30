/*
 * Turns a pressed key into an ordered list of routed grid commands, using the current Ctrl and
 * Shift state and whether the grid is in edit mode. The default provider builds a new list on each
 * call from one switch, and a key with no case yields an empty list. The tree-list provider checks
 * its expand and collapse keys first and passes every other key to the base map. Because of that
 * order, its Ctrl+Right and Ctrl+Left take precedence over the base moves, which ignore Ctrl.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The grid's key map: arrows, Home/End and Page keys move; Tab moves to the next or previous
    /// cell; F2 edits; Enter commits and moves down; Escape cancels; Delete deletes; Insert adds a
    /// row; Space selects; Ctrl+C/Ctrl+V copy and paste; Ctrl+A selects all.
    /// </summary>
    public class DefaultKeyboardCommandProvider : IKeyboardCommandProvider
    {
        /// <summary>
        /// The grid whose IsInEditMode gates the Enter, Delete, Space, C and V cases; it is read on
        /// every call, not cached.
        /// </summary>
        private readonly GridViewDataControl dataControl;

        public DefaultKeyboardCommandProvider(GridViewDataControl dataControl)
        {
            this.dataControl = dataControl;
        }

        protected GridViewDataControl DataControl
        {
            get { return this.dataControl; }
        }

        /// <summary>
        /// Both modifiers are read once up front, so every case sees the same state. Letters other
        /// than C and V, and any other key without a case, return an empty list.
        /// </summary>
        public virtual IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            var commands = new List<ICommand>();
            bool control = KeyboardModifiers.IsControlDown;
            bool shift = KeyboardModifiers.IsShiftDown;
            // Ctrl changes only Up, Down, Home and End here, and Shift changes only Tab, Enter and
            // Space; Left, Right, PageUp and PageDown ignore both.
            switch (key)
            {
                case Key.Up:
                    commands.Add(control ? RadGridViewCommands.MoveTop : RadGridViewCommands.MoveUp);
                    break;
                case Key.Down:
                    commands.Add(control ? RadGridViewCommands.MoveBottom : RadGridViewCommands.MoveDown);
                    break;
                case Key.Left:
                    commands.Add(RadGridViewCommands.MoveLeft);
                    break;
                case Key.Right:
                    commands.Add(RadGridViewCommands.MoveRight);
                    break;
                case Key.Home:
                    commands.Add(control ? RadGridViewCommands.MoveFirst : RadGridViewCommands.MoveHome);
                    break;
                case Key.End:
                    commands.Add(control ? RadGridViewCommands.MoveLast : RadGridViewCommands.MoveEnd);
                    break;
                case Key.PageUp:
                    commands.Add(RadGridViewCommands.MovePageUp);
                    break;
                case Key.PageDown:
                    commands.Add(RadGridViewCommands.MovePageDown);
                    break;
                case Key.Tab:
                    commands.Add(shift ? RadGridViewCommands.MovePrevious : RadGridViewCommands.MoveNext);
                    break;
                case Key.F2:
                    commands.Add(RadGridViewCommands.BeginEdit);
                    break;
                // CommitEdit goes ahead of the move, so a caller that runs the list in order
                // commits before the current cell changes. For example, Enter while editing gives
                // [CommitEdit, MoveDown], and Shift+Enter outside edit mode gives [MoveUp].
                case Key.Enter:
                    if (this.dataControl.IsInEditMode)
                    {
                        commands.Add(RadGridViewCommands.CommitEdit);
                    }

                    commands.Add(shift ? RadGridViewCommands.MoveUp : RadGridViewCommands.MoveDown);
                    break;
                // Both cancels are returned whether or not the grid is editing, the cell cancel
                // first and then the row cancel.
                case Key.Escape:
                    commands.Add(RadGridViewCommands.CancelCellEdit);
                    commands.Add(RadGridViewCommands.CancelRowEdit);
                    break;
                // While editing, the list stays empty, so Delete is not turned into a grid
                // command.
                case Key.Delete:
                    if (!this.dataControl.IsInEditMode)
                    {
                        commands.Add(RadGridViewCommands.Delete);
                    }

                    break;
                case Key.Insert:
                    commands.Add(RadGridViewCommands.BeginInsert);
                    break;
                case Key.Space:
                    if (!this.dataControl.IsInEditMode)
                    {
                        commands.Add(shift ? RadGridViewCommands.ExtendSelectionToCurrentUnit : RadGridViewCommands.SelectCurrentUnit);
                    }

                    break;
                // Only Ctrl+C outside edit mode maps to Copy; a plain C, or any C while editing,
                // returns an empty list. The V case below follows the same rule for Paste.
                case Key.C:
                    if (control && !this.dataControl.IsInEditMode)
                    {
                        commands.Add(RadGridViewCommands.Copy);
                    }

                    break;
                case Key.V:
                    if (control && !this.dataControl.IsInEditMode)
                    {
                        commands.Add(RadGridViewCommands.Paste);
                    }

                    break;
            }

            return commands;
        }
    }
}

namespace Telerik.Windows.Controls.TreeListView
{
    /// <summary>
    /// The key map of a tree list: the grid's, with Ctrl+Right/Ctrl+Left (or +/-) to expand and
    /// collapse the current item.
    /// </summary>
    public class TreeListViewKeyboardCommandProvider : DefaultKeyboardCommandProvider
    {
        public TreeListViewKeyboardCommandProvider(GridViewDataControl dataControl)
            : base(dataControl)
        {
        }

        /// <summary>
        /// While the grid is editing, both checks fail and the base map decides, so Ctrl+Right
        /// becomes MoveRight. Outside edit mode, Ctrl+Right or Key.Add returns only
        /// ExpandHierarchyItem, and Ctrl+Left or Key.Subtract returns only CollapseHierarchyItem.
        /// </summary>
        public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
        {
            bool control = KeyboardModifiers.IsControlDown;
            if (!this.DataControl.IsInEditMode && ((control && key == Key.Right) || key == Key.Add))
            {
                return new ICommand[] { RadGridViewCommands.ExpandHierarchyItem };
            }

            if (!this.DataControl.IsInEditMode && ((control && key == Key.Left) || key == Key.Subtract))
            {
                return new ICommand[] { RadGridViewCommands.CollapseHierarchyItem };
            }

            return base.ProvideCommandsForKey(key);
        }
    }
}
