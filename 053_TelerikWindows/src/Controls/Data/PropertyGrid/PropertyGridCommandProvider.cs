// Written for this part: the command provider RadPropertyGrid creates for itself (the part's own
// sources call it but no file held it). It relays the RadPropertyGridCommands to the grid and maps
// the navigation keys of the flat view to those commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.Data;
using Telerik.Windows.Controls.Data.PropertyGrid;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Relays the RadPropertyGrid commands (grouping, sorting, searching and moving the selection)
    /// to a RadPropertyGrid and maps navigation keys to them.
    /// </summary>
    public class PropertyGridCommandProvider : DependencyObject, ICommandProvider, IKeyboardCommandExecutor
    {
        /// <summary>Identifies the <see cref="PropertyGrid"/> dependency property.</summary>
        public static readonly DependencyProperty PropertyGridProperty =
            DependencyProperty.Register("PropertyGrid", typeof(RadPropertyGrid), typeof(PropertyGridCommandProvider), new PropertyMetadata());

        private List<object> sourceList = new List<object>();

        /// <summary>Initializes a new instance of the PropertyGridCommandProvider class.</summary>
        public PropertyGridCommandProvider()
        {
        }

        /// <summary>Initializes a new instance of the PropertyGridCommandProvider class for a grid.</summary>
        public PropertyGridCommandProvider(RadPropertyGrid propertyGrid)
        {
            this.PropertyGrid = propertyGrid;
        }

        /// <summary>The RadPropertyGrid the commands act on.</summary>
        public RadPropertyGrid PropertyGrid
        {
            get { return (RadPropertyGrid)this.GetValue(PropertyGridProperty); }
            set { this.SetValue(PropertyGridProperty, value); }
        }

        /// <summary>The field that shows the selected property definition, if it is realized.</summary>
        public PropertyGridField CurrentField
        {
            get
            {
#pragma warning disable 618
                return this.PropertyGrid != null ? this.PropertyGrid.SelectedField : null;
#pragma warning restore 618
            }
        }

        /// <summary>The property definitions in display order, as last given by the presenter.</summary>
        private IList<PropertyDefinition> Definitions
        {
            get { return this.sourceList.OfType<PropertyDefinition>().ToList(); }
        }

        private int CurrentIndex
        {
            get
            {
                if (this.PropertyGrid == null || this.PropertyGrid.SelectedPropertyDefinition == null)
                {
                    return -1;
                }

                return this.Definitions.IndexOf(this.PropertyGrid.SelectedPropertyDefinition);
            }
        }

        private int PageSize
        {
            get
            {
                // The flat panel scrolls by item, so the viewport height counts rows.
                var scrollViewer = this.PropertyGrid != null ? this.PropertyGrid.ScrollViewer : null;
                int size = scrollViewer != null ? (int)Math.Floor(scrollViewer.ViewportHeight) : 0;
                return Math.Max(1, size);
            }
        }

        /// <summary>Registers the RadPropertyGrid command bindings.</summary>
        public void RegisterCommandBindings()
        {
            RadPropertyGrid.RegisterCommands();
        }

        /// <summary>Takes the list the presenter shows (groups and property definitions in display order).</summary>
        internal void UpdateSourceList(IEnumerable<object> source)
        {
            this.sourceList = source != null ? source.ToList() : new List<object>();
        }

        /// <summary>Groups the fields.</summary>
        protected internal virtual void Group()
        {
            if (this.PropertyGrid != null)
            {
                this.PropertyGrid.IsGrouped = true;
            }
        }

        /// <summary>True when the fields are not grouped yet.</summary>
        protected internal virtual bool CanGroup()
        {
            return this.PropertyGrid != null && !this.PropertyGrid.IsGrouped;
        }

        /// <summary>Removes the grouping, showing the fields sorted.</summary>
        protected internal virtual void Sort()
        {
            if (this.PropertyGrid != null)
            {
                this.PropertyGrid.Sort();
            }
        }

        /// <summary>True when the fields are grouped.</summary>
        protected internal virtual bool CanSort()
        {
            return this.PropertyGrid != null && this.PropertyGrid.IsGrouped;
        }

        /// <summary>Filters the fields by the given text.</summary>
        protected internal virtual void Search(string text)
        {
            if (this.PropertyGrid != null)
            {
                this.PropertyGrid.Search(text ?? string.Empty);
            }
        }

        /// <summary>True when there is a grid to search.</summary>
        protected internal virtual bool CanSearch()
        {
            return this.PropertyGrid != null;
        }

        /// <summary>Selects the next property definition.</summary>
        protected internal virtual void MoveToNext()
        {
            this.MoveTo(this.CurrentIndex + 1);
        }

        /// <summary>True when a property definition follows the selected one.</summary>
        protected internal virtual bool CanMoveToNext()
        {
            return this.PropertyGrid != null && this.CurrentIndex < this.Definitions.Count - 1;
        }

        /// <summary>Selects the previous property definition.</summary>
        protected internal virtual void MoveToPrevious()
        {
            int index = this.CurrentIndex;
            this.MoveTo(index < 0 ? 0 : index - 1);
        }

        /// <summary>True when a property definition precedes the selected one.</summary>
        protected internal virtual bool CanMoveToPrevious()
        {
            return this.PropertyGrid != null && this.CurrentIndex > 0;
        }

        /// <summary>Selects the first property definition.</summary>
        protected internal virtual void MoveToFirst()
        {
            this.MoveTo(0);
        }

        /// <summary>True when there is a first property definition other than the selected one.</summary>
        protected internal virtual bool CanMoveToFirst()
        {
            return this.PropertyGrid != null && this.Definitions.Count > 0 && this.CurrentIndex != 0;
        }

        /// <summary>Selects the last property definition.</summary>
        protected internal virtual void MoveToLast()
        {
            this.MoveTo(this.Definitions.Count - 1);
        }

        /// <summary>True when there is a last property definition other than the selected one.</summary>
        protected internal virtual bool CanMoveToLast()
        {
            return this.PropertyGrid != null && this.Definitions.Count > 0 && this.CurrentIndex != this.Definitions.Count - 1;
        }

        /// <summary>Moves the selection one viewport down.</summary>
        protected internal virtual void MovePageDown()
        {
            int index = this.CurrentIndex;
            this.MoveTo(Math.Min(this.Definitions.Count - 1, (index < 0 ? 0 : index) + this.PageSize));
        }

        /// <summary>True when the selection can move down.</summary>
        protected internal virtual bool CanMovePageDown()
        {
            return this.CanMoveToNext();
        }

        /// <summary>Moves the selection one viewport up.</summary>
        protected internal virtual void MovePageUp()
        {
            this.MoveTo(Math.Max(0, this.CurrentIndex - this.PageSize));
        }

        /// <summary>True when the selection can move up.</summary>
        protected internal virtual bool CanMovePageUp()
        {
            return this.CanMoveToPrevious();
        }

        /// <summary>Expands or collapses the nested properties of the selected property definition.</summary>
        protected internal virtual void ExpandCurrentField()
        {
            if (this.CanExpandCurrentField())
            {
                var definition = this.PropertyGrid.SelectedPropertyDefinition;
                definition.IsExpanded = !definition.IsExpanded;
            }
        }

        /// <summary>True when the selected property definition has nested properties.</summary>
        protected internal virtual bool CanExpandCurrentField()
        {
            return this.PropertyGrid != null
                && this.PropertyGrid.SelectedPropertyDefinition != null
                && this.PropertyGrid.SelectedPropertyDefinition.HasNestedProperties;
        }

        /// <summary>Runs the commands mapped to the pressed key.</summary>
        public virtual void HandleKeyDown(KeyEventArgs args)
        {
            foreach (var wrapper in this.ProvideCommandsForKey(args))
            {
                var action = wrapper.GetExecuteAction();
                if (action != null)
                {
                    action();
                }
            }
        }

        /// <summary>Maps Up, Down, PageUp, PageDown, Home, End and Left/Right (collapse/expand) to commands.</summary>
        public virtual List<DelegateCommandWrapper> ProvideCommandsForKey(KeyEventArgs args)
        {
            var wrappers = new List<DelegateCommandWrapper>();
            if (this.PropertyGrid == null)
            {
                return wrappers;
            }

            switch (args.Key)
            {
                case Key.Down:
                    if (this.CanMoveToNext()) wrappers.Add(new PropertyGridDelegateCommandWrapper(this.MoveToNext, args.Key));
                    break;
                case Key.Up:
                    if (this.CanMoveToPrevious()) wrappers.Add(new PropertyGridDelegateCommandWrapper(this.MoveToPrevious, args.Key));
                    break;
                case Key.PageDown:
                    if (this.CanMovePageDown()) wrappers.Add(new PropertyGridDelegateCommandWrapper(this.MovePageDown, args.Key));
                    break;
                case Key.PageUp:
                    if (this.CanMovePageUp()) wrappers.Add(new PropertyGridDelegateCommandWrapper(this.MovePageUp, args.Key));
                    break;
                case Key.Home:
                    if (this.CanMoveToFirst()) wrappers.Add(new PropertyGridDelegateCommandWrapper(this.MoveToFirst, args.Key));
                    break;
                case Key.End:
                    if (this.CanMoveToLast()) wrappers.Add(new PropertyGridDelegateCommandWrapper(this.MoveToLast, args.Key));
                    break;
                case Key.Right:
                case Key.Left:
                    if (this.CanExpandCurrentField() && this.PropertyGrid.SelectedPropertyDefinition.IsExpanded == (args.Key == Key.Left))
                    {
                        wrappers.Add(new PropertyGridDelegateCommandWrapper(this.ExpandCurrentField, args.Key));
                    }

                    break;
            }

            if (wrappers.Count > 0)
            {
                args.Handled = true;
            }

            return wrappers;
        }

        private void MoveTo(int index)
        {
            var definitions = this.Definitions;
            if (this.PropertyGrid == null || index < 0 || index >= definitions.Count)
            {
                return;
            }

            var target = definitions[index];
            this.PropertyGrid.SelectedPropertyDefinition = target;
            if (this.PropertyGrid.ScrollViewer != null)
            {
                this.PropertyGrid.ScrollIntoViewIfNeed(target);
            }
        }

        private sealed class PropertyGridDelegateCommandWrapper : DelegateCommandWrapper
        {
            public PropertyGridDelegateCommandWrapper(Action action, Key key)
                : base(action)
            {
                this.InvocationKey = key;
            }
        }
    }
}
