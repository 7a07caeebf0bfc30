using System;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a presenter control for the child <see cref="DataControl"/> associated with its parent <see cref="GridViewRow"/>.
    /// </summary>
    public class ChildDataControlsPresenter : Control
    {
        /// <summary>
        /// Identifies the ParentRow attached dependency property.
        /// </summary>
        public static readonly DependencyProperty ParentRowProperty = DependencyProperty.RegisterAttached("ParentRow", typeof(GridViewRow), typeof(ChildDataControlsPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the <see cref="GridViewRow"/> associated with this container.
        /// </summary>
        public GridViewRow ParentRow
        {
            get { return (GridViewRow)this.GetValue(ParentRowProperty); }
            set { this.SetValue(ParentRowProperty, value); }
        }

        /// <summary>
        /// Returns class-specific <see cref="AutomationPeer"/> subclass to be used by the WPF Automation infrastructure.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Exposes the presenter to UI automation through its own peer.
            return new ChildDataControlsPresenterAutomationPeer(this);
        }

        /// <summary>
        /// Identifies the HierarchyLevel attached dependency property.
        /// </summary>
        public static readonly DependencyProperty HierarchyLevelProperty =
            DependencyProperty.RegisterAttached("HierarchyLevel", typeof(int), typeof(ChildDataControlsPresenter), new PropertyMetadata(0));

        /// <summary>
        /// Gets or sets the HierarchyLevel property identifying the level in the hierarchy.
        /// </summary>
        public int HierarchyLevel
        {
            get { return (int)this.GetValue(ChildDataControlsPresenter.HierarchyLevelProperty); }
            set { this.SetValue(ChildDataControlsPresenter.HierarchyLevelProperty, value); }
        }

        /// <summary>
        /// Identifies the HierarchyChildTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty HierarchyChildTemplateProperty = DependencyProperty.Register("HierarchyChildTemplate", typeof(DataTemplate), typeof(ChildDataControlsPresenter));

        /// <summary>
        /// Gets or sets the DataTemplate used to display a child <see cref="DataControl"/>.
        /// </summary>
        public DataTemplate HierarchyChildTemplate
        {
            get { return (DataTemplate)this.GetValue(ChildDataControlsPresenter.HierarchyChildTemplateProperty); }
            set { this.SetValue(ChildDataControlsPresenter.HierarchyChildTemplateProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChildDataControlsPresenter"/> class.
        /// </summary>
        public ChildDataControlsPresenter()
        {
            // The presenter only hosts child grids, so it does not take tab focus itself.
            this.IsTabStop = false;
        }

        static ChildDataControlsPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ChildDataControlsPresenter), new FrameworkPropertyMetadata(typeof(ChildDataControlsPresenter)));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a
        /// rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />.
        /// In simplest terms, this means the method is called just before a UI
        /// element displays in an application. For more information, see
        /// Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template part is optional; without it or without a child template the items
            // control keeps its own item template.
            var itemsControl = this.GetTemplateChild("PART_ChildDataItemsControl") as ItemsControl;
            if (itemsControl != null && this.HierarchyChildTemplate != null)
            {
                itemsControl.ItemTemplate = this.HierarchyChildTemplate;
            }

            if (this.ParentRow != null)
            {
                // Builds one item per child table definition, each being the parent row's data
                // item, so the items control creates one child grid per definition. With 3
                // definitions the sequence holds the same item 3 times.
                this.DataContext = Enumerable.Range(0, this.ParentRow.GridViewDataControl.ChildTableDefinitions.Count).Select(i => this.ParentRow.DataContext);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Also registers the style key with StyleManager so themes can supply the template
            // that holds PART_ChildDataItemsControl.
            StyleManager.SetDefaultStyleKey(this, typeof(ChildDataControlsPresenter));
        }
    }
}
