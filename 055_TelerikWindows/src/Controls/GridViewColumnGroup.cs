/*
 * Describes one node in a tree of column header groups: a header, an optional header template and
 * style, a name, and a list of nested child groups. ContentProperty on ChildGroups means groups
 * written as XAML content are added as children.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    [ContentProperty("ChildGroups")]
    public class GridViewColumnGroup : DependencyObject
    {
        /// <summary>
        /// Created once in the constructor and exposed without a setter, so callers can add or
        /// remove groups but cannot replace the collection.
        /// </summary>
        private ObservableCollection<GridViewColumnGroup> childGroups;

        public GridViewColumnGroup()
        {
            this.childGroups = new ObservableCollection<GridViewColumnGroup>();
        }

        public object Header
        {
            get
            {
                return this.GetValue(GridViewColumnGroup.HeaderProperty);
            }
            set
            {
                this.SetValue(GridViewColumnGroup.HeaderProperty, value);
            }
        }

        /// <summary>
        /// A plain CLR property rather than a dependency property, so it cannot be set through
        /// bindings or styles.
        /// </summary>
        public string Name { get; set; }

        public ObservableCollection<GridViewColumnGroup> ChildGroups
        {
            get
            {
                return this.childGroups;
            }
        }

        public DataTemplate HeaderTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(GridViewColumnGroup.HeaderTemplateProperty);
            }
            set
            {
                this.SetValue(GridViewColumnGroup.HeaderTemplateProperty, value);
            }
        }

        public Style HeaderStyle
        {
            get
            {
                return (Style)this.GetValue(GridViewColumnGroup.HeaderStyleProperty);
            }
            set
            {
                this.SetValue(GridViewColumnGroup.HeaderStyleProperty, value);
            }
        }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(GridViewColumnGroup), new PropertyMetadata(null));
        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(GridViewColumnGroup), new PropertyMetadata(new PropertyChangedCallback(GridViewDataControl.FixMemoryLeakOnDataTemplateChanged)));
        public static readonly DependencyProperty HeaderStyleProperty = DependencyPropertyExtensions.Register("HeaderStyle", typeof(Style), typeof(GridViewColumnGroup), new PropertyMetadata());
    }
}
