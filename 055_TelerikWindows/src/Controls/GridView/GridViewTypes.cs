using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The kind of a grid length.
    /// </summary>
    public enum GridViewLengthUnitType
    {
        Auto,
        Pixel,
        SizeToCells,
        SizeToHeader,
        Star,
    }

    /// <summary>
    /// A format the grid exports to.
    /// </summary>
    public enum ExportFormat
    {
        Html,
        ExcelML,
        Text,
        Csv,
    }

    /// <summary>
    /// The part of the grid an exported element comes from.
    /// </summary>
    public enum ExportElement
    {
        Table,
        HeaderRow,
        HeaderCell,
        CommonColumnHeadersRow,
        CommonColumnHeader,
        Row,
        Cell,
        FooterRow,
        FooterCell,
        GroupHeaderRow,
        GroupHeaderCell,
        GroupIndentCell,
        GroupFooterRow,
        GroupFooterCell,
    }

    /// <summary>
    /// What the grid copies to the clipboard.
    /// </summary>
    [Flags]
    public enum GridViewClipboardCopyMode
    {
        None = 0,
        Cells = 1,
        Header = 2,
        Footer = 4,
    }

    /// <summary>
    /// How the grid pastes from the clipboard.
    /// </summary>
    [Flags]
    public enum GridViewClipboardPasteMode
    {
        None = 0,
        Cells = 1,
        InsertNewRows = 2,
        OverwriteWithEmptyValues = 4,
        SkipFirstLine = 8,
        SkipLastLine = 16,
        SkipHiddenColumns = 32,
        AllSelectedCells = 64,
        AllSelectedRows = 128,
    }

    /// <summary>
    /// When validation runs.
    /// </summary>
    [Flags]
    public enum GridViewValidationMode
    {
        None = 0,
        InViewMode = 1,
        InEditMode = 2,
        Default = InViewMode | InEditMode,
    }

    /// <summary>
    /// Tests of validation modes.
    /// </summary>
    internal static class GridViewValidationModeExtensions
    {
        /// <summary>
        /// True when the mode includes the flag.
        /// </summary>
        public static bool IsGridViewValidationModeSet(this GridViewValidationMode mode, GridViewValidationMode flag)
        {
            return (mode & flag) == flag;
        }
    }

    /// <summary>
    /// How many rows the toggle column lets show their details at once.
    /// </summary>
    public enum GridViewToggleRowDetailsColumnExpandMode
    {
        Single,
        Multiple,
    }
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Sizes of a run of items (rows or columns), with the offset at which each one ends:
    /// OffsetFromIndex(i) is the sum of the sizes 0..i.
    /// </summary>
    internal class IndexStorage : IRenderInfo
    {
        private readonly List<double> values;
        private double[] ends;

        public IndexStorage(int count, double defaultValue)
        {
            this.values = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                this.values.Add(defaultValue);
            }
        }

        public int Count
        {
            get { return this.values.Count; }
        }

        /// <summary>
        /// The offset at which item index ends (0 for no items; negative indices give 0).
        /// </summary>
        public double OffsetFromIndex(int index)
        {
            if (index < 0 || this.values.Count == 0)
            {
                return 0;
            }

            var sums = this.Ends();
            return sums[Math.Min(index, sums.Length - 1)];
        }

        /// <summary>
        /// The item that holds the offset: the first whose end lies past it (the last item for offsets past the end).
        /// </summary>
        public int IndexFromOffset(double offset)
        {
            var sums = this.Ends();
            if (sums.Length == 0)
            {
                return -1;
            }

            int low = 0;
            int high = sums.Length - 1;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (sums[middle] > offset)
                {
                    high = middle;
                }
                else
                {
                    low = middle + 1;
                }
            }

            return low;
        }

        public void Clear()
        {
            this.values.Clear();
            this.ends = null;
        }

        public void Insert(int index, double value)
        {
            this.values.Insert(index, value);
            this.ends = null;
        }

        public void InsertRange(int index, double value, int count)
        {
            for (int i = 0; i < count; i++)
            {
                this.values.Insert(index, value);
            }

            this.ends = null;
        }

        public void Add(double value)
        {
            this.values.Add(value);
            this.ends = null;
        }

        public void Update(int index, double value)
        {
            this.values[index] = value;
            this.ends = null;
        }

        public double ValueForIndex(int index)
        {
            return this.values[index];
        }

        public void RemoveAt(int index)
        {
            this.values.RemoveAt(index);
            this.ends = null;
        }

        public void RemoveRange(int index, int count)
        {
            this.values.RemoveRange(index, count);
            this.ends = null;
        }

        private double[] Ends()
        {
            if (this.ends == null)
            {
                this.ends = new double[this.values.Count];
                double sum = 0;
                for (int i = 0; i < this.values.Count; i++)
                {
                    sum += this.values[i];
                    this.ends[i] = sum;
                }
            }

            return this.ends;
        }
    }
}

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// How a grid toggle button draws its state.
    /// </summary>
    public enum GridViewToggleButtonPresentationMode
    {
        PlusMinus,
        Arrow,
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The orientation of text in an exported ExcelML cell.
    /// </summary>
    public enum ExcelMLOrientation
    {
        Horizontal,
        Vertical,
    }

    /// <summary>
    /// What is edited at once: one cell or the whole row.
    /// </summary>
    public enum GridViewEditingUnit
    {
        Cell,
        Row,
    }

    /// <summary>
    /// An editor control that takes a cell's typed text, caret and selection.
    /// </summary>
    public interface IGridViewEditor
    {
        void FocusEditor();

        void SelectAll();

        void SetCaretToPoint(Point point);

        void SetText(string text);
    }

    /// <summary>
    /// Scrolls by offsets.
    /// </summary>
    internal interface IScrollingServiceCore
    {
        void ScrollHorizontal(double offsetX);

        void ScrollVertical(double offsetY);
    }

    /// <summary>
    /// Sizes by index with offsets: item i ends at OffsetFromIndex(i).
    /// </summary>
    internal interface IRenderInfo
    {
        int Count { get; }

        double OffsetFromIndex(int index);

        int IndexFromOffset(double offset);

        void Clear();

        void Insert(int index, double value);

        void InsertRange(int index, double value, int count);

        void Add(double value);

        void Update(int index, double value);

        double ValueForIndex(int index);

        void RemoveAt(int index);

        void RemoveRange(int index, int count);
    }

    /// <summary>
    /// A changed property of a data item, not yet handled.
    /// </summary>
    internal class PropertyChangedInfo
    {
        public string PropertyName { get; set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// The display indices of a header cell while it is dragged.
    /// </summary>
    internal class HeaderCellReorderOptions
    {
        public int InitialDisplayIndex { get; set; }

        public int CurrentDisplayIndex { get; set; }
    }

    /// <summary>
    /// A validation error of a cell or row.
    /// </summary>
    public class GridViewCellValidationResult
    {
        public string PropertyName { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// One result per member of a data annotation result (or one without a member).
        /// </summary>
        public static GridViewCellValidationResult FromDataAnnotationValidationResult(System.ComponentModel.DataAnnotations.ValidationResult validationResult)
        {
            string member = null;
            foreach (var name in validationResult.MemberNames)
            {
                member = name;
                break;
            }

            return new GridViewCellValidationResult { PropertyName = member, ErrorMessage = validationResult.ErrorMessage };
        }
    }

    /// <summary>
    /// Marks a control as the editor of a cell and tells which of its parts takes the input.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class GridViewEditorProviderAttribute : Attribute
    {
        public GridViewEditorProviderAttribute(Type editorType)
        {
            this.EditorType = editorType;
        }

        public Type EditorType { get; private set; }

        /// <summary>
        /// The editor within the element: the element itself when it is one, else its first descendant of the type.
        /// </summary>
        public IGridViewEditor GetEditor(FrameworkElement element)
        {
            var editor = element as IGridViewEditor;
            if (editor != null)
            {
                return editor;
            }

            foreach (var child in element.ChildrenOfType<FrameworkElement>())
            {
                if (this.EditorType.IsInstanceOfType(child) && child is IGridViewEditor)
                {
                    return (IGridViewEditor)child;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// The template, data and visibility of a row's details, and the callbacks of their life.
    /// </summary>
    public class DetailsProvider : IDetailsProvider
    {
        private DataTemplate template;
        private Visibility visibility;
        private object dataContext;
        private bool areFrozen;

        public DetailsProvider(DataTemplate template, Visibility visibility, object dataContext, bool areFrozen, Action<FrameworkElement> loadingContentCallback, Action<FrameworkElement> unloadingContentCallback, Func<Visibility?, bool> visibilityChangingCallback, Action<FrameworkElement> visibilityChangedCallback)
        {
            this.template = template;
            this.visibility = visibility;
            this.dataContext = dataContext;
            this.areFrozen = areFrozen;
            this.LoadingContentCallback = loadingContentCallback;
            this.UnloadingContentCallback = unloadingContentCallback;
            this.VisibilityChangingCallback = visibilityChangingCallback;
            this.VisibilityChangedCallback = visibilityChangedCallback;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DataTemplate Template
        {
            get { return this.template; }
            set { this.Set(ref this.template, value, "Template"); }
        }

        public Visibility Visibility
        {
            get { return this.visibility; }
            set { this.Set(ref this.visibility, value, "Visibility"); }
        }

        public object DataContext
        {
            get { return this.dataContext; }
            set { this.Set(ref this.dataContext, value, "DataContext"); }
        }

        public bool AreFrozen
        {
            get { return this.areFrozen; }
            set { this.Set(ref this.areFrozen, value, "AreFrozen"); }
        }

        public Action<FrameworkElement> LoadingContentCallback { get; private set; }

        public Action<FrameworkElement> UnloadingContentCallback { get; private set; }

        public Func<Visibility?, bool> VisibilityChangingCallback { get; private set; }

        public Action<FrameworkElement> VisibilityChangedCallback { get; private set; }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (object.Equals(field, value))
            {
                return;
            }

            field = value;
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// An operator of the field filter's list: a real filter operator, or a named choice (clear, true, false).
    /// </summary>
    public class FilterOperatorViewModel
    {
        public FilterOperatorViewModel(FilterOperator filterOperator)
        {
            this.FilterOperator = filterOperator;
        }

        public FilterOperatorViewModel(string localizationKey)
        {
            this.LocalizationKey = localizationKey;
        }

        public FilterOperatorViewModel(string localizationKey, FilterOperator filterOperator)
        {
            this.LocalizationKey = localizationKey;
            this.FilterOperator = filterOperator;
        }

        public FilterOperator? FilterOperator { get; private set; }

        public string LocalizationKey { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the item is a plain filter operator.
        /// </summary>
        public bool IsReal
        {
            get { return this.FilterOperator.HasValue && this.LocalizationKey == null; }
        }

        public override string ToString()
        {
            return this.LocalizationKey != null ? LocalizationManager.GetString(this.LocalizationKey) : LocalizationManager.GetString("GridViewFilter" + this.FilterOperator);
        }
    }
}

namespace Telerik.Windows.Controls.GridView.Helpers
{
    /// <summary>
    /// A list that holds its items weakly; collected items drop out.
    /// </summary>
    internal class WeakReferenceList<T> : IList<T> where T : class
    {
        private readonly List<WeakReference> items = new List<WeakReference>();

        public int Count
        {
            get
            {
                this.Purge();
                return this.items.Count;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return this.Live()[index]; }
            set { throw new NotSupportedException(); }
        }

        public void Add(T item)
        {
            this.items.Add(new WeakReference(item));
        }

        public void Clear()
        {
            this.items.Clear();
        }

        public bool Contains(T item)
        {
            return this.Live().Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            this.Live().CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.Live().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            return this.Live().IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        public bool Remove(T item)
        {
            this.Purge();
            int index = this.items.FindIndex(r => ReferenceEquals(r.Target, item));
            if (index < 0)
            {
                return false;
            }

            this.items.RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            this.Purge();
            this.items.RemoveAt(index);
        }

        private List<T> Live()
        {
            this.Purge();
            return this.items.ConvertAll(r => (T)r.Target);
        }

        private void Purge()
        {
            this.items.RemoveAll(r => r.Target == null);
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Shared boxed booleans, so property values do not box anew.
    /// </summary>
    internal static class BooleanBoxes
    {
        public static readonly object TrueBox = true;
        public static readonly object FalseBox = false;

        public static object Box(bool value)
        {
            return value ? TrueBox : FalseBox;
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// A change of the items of a container generator: what happened at which generator position,
    /// to how many items and realized containers.
    /// </summary>
    public class ItemsChangedEventArgs : EventArgs
    {
        public ItemsChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction action, GeneratorPosition position, int itemCount, int itemUICount)
            : this(action, position, new GeneratorPosition(-1, 0), itemCount, itemUICount)
        {
        }

        public ItemsChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction action, GeneratorPosition position, GeneratorPosition oldPosition, int itemCount, int itemUICount)
        {
            this.Action = action;
            this.Position = position;
            this.OldPosition = oldPosition;
            this.ItemCount = itemCount;
            this.ItemUICount = itemUICount;
        }

        public System.Collections.Specialized.NotifyCollectionChangedAction Action { get; private set; }

        public GeneratorPosition Position { get; private set; }

        public GeneratorPosition OldPosition { get; private set; }

        public int ItemCount { get; private set; }

        public int ItemUICount { get; private set; }
    }

    /// <summary>
    /// The grid's messages.
    /// </summary>
    internal static class SR
    {
        public static string GetString(string name)
        {
            return LocalizationManager.GetString(name);
        }
    }
}
