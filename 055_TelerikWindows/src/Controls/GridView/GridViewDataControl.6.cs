using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<System.ComponentModel.PropertyChangedEventArgs>, IWeakEventListener<Data.DataErrorsChangedEventArgs>
    {
        internal bool ControlLoaded { get; private set; }

        internal double RowPanelHeight { get; set; }

        /// <summary>
        /// Runs on every template application, so each step first drops references to the old
        /// template's parts before looking up the new ones.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Recreated first so no container from the previous template is reused by the new row
            // panel.
            this.RecreateItemContainerGenerator();

            // Cleared before base.OnApplyTemplate so nothing generates into the old panel while
            // the template is swapped.
            this.ItemsHost = null;

            // Unhooked before the presenter reference is dropped below; otherwise the old
            // presenter would keep calling back into this grid.
            if (this.internalScrollContentPresenter != null)
                this.internalScrollContentPresenter.SizeChanged -= this.OnInternalScrollContentPresenterSizeChanged;

            base.OnApplyTemplate();

            // Descriptors bound by ElementName to this grid are re-bound with Source set to this
            // instance, so they do not depend on name lookup within the new template.
            foreach (ColumnGroupDescriptor groupDescriptor in this.GroupDescriptors.OfType<ColumnGroupDescriptor>())
            {
                BindingExpression bindingExpression = groupDescriptor.ReadLocalValue(ColumnGroupDescriptor.ColumnProperty) as BindingExpression;
                if (bindingExpression != null && bindingExpression.ParentBinding != null && bindingExpression.ParentBinding.ElementName == this.Name)
                {
                    // Converter, path, mode, validation and formatting settings are copied so only
                    // the source changes.
                    BindingOperations.SetBinding(groupDescriptor, ColumnGroupDescriptor.ColumnProperty, this.GetBindingForColumnDescriptor(bindingExpression));
                }
            }

            foreach (ColumnSortDescriptor sortDescriptor in this.SortDescriptors.OfType<ColumnSortDescriptor>())
            {
                BindingExpression bindingExpression = sortDescriptor.ReadLocalValue(ColumnSortDescriptor.ColumnProperty) as BindingExpression;
                if (bindingExpression != null && bindingExpression.ParentBinding != null && bindingExpression.ParentBinding.ElementName == this.Name)
                {
                    BindingOperations.SetBinding(sortDescriptor, ColumnSortDescriptor.ColumnProperty, this.GetBindingForColumnDescriptor(bindingExpression));
                }
            }

            this.ItemsScrollViewer = this.GetTemplateChild(ItemsScrollViewerPartName) as GridViewScrollViewer;

            // Old rows are detached from this grid before the fields are replaced; otherwise they
            // would keep a link to it.
            this.ClearRowReferences(this.HeaderRow);
            this.ClearRowReferences(this.FooterRow);
            this.ClearRowReferences(this.NewRow);

            this.HeaderRow = this.GetTemplateChild("PART_HeaderRow") as GridViewHeaderRow;
            this.FooterRow = this.GetTemplateChild("PART_FooterRow") as GridViewFooterRow;
            // Looked up after ItemsScrollViewer is set, because the scroll viewer's own new row
            // takes precedence.
            this.NewRow = this.FindGridViewNewRow();

            this.GroupPanel = this.GetTemplateChild("PART_GroupPanel") as GridViewGroupPanel;

            this.EnsureDragDropController();

            this.SetRowReferences(this.HeaderRow, this);
            this.SetRowReferences(this.FooterRow, this);
            this.SetRowReferences(this.NewRow, this);

            this.internalScrollContentPresenter = null;
            this.internalScrollHost = null;

            // Tracking roots refer to containers of the old panel, so they are emptied before the
            // new host is assigned.
            this.rowTrackingRoot.Clear();
            this.recycledTracikingRoot.Clear();

            this.EnsureInternalScrollControls();
            this.UpdateScrollViewer();

            this.ItemsHost = this.GetTemplateChild("PART_GridViewVirtualizingPanel") as Panel;

            this.InitializeGroupCount();
            this.WireUpEvents();
            this.ChangeVisualState(false);

            // Width setups queued before the template existed run only now, after the parts are in
            // place; the queue is then emptied so each runs once.
            this.ExecuteScheduledColumnWidthInits();
            this.CreateChildTables();

            if (IsBusy)
            {
                GridVisualStates.GoToState(this, true, "Busy");
            }
            else
            {
                GridVisualStates.GoToState(this, true, "Idle");
            }

            // Data that arrived before the template was applied is bound now, and the flag is
            // reset so it binds only once.
            if (this.shouldBind)
            {
                this.Bind(this.NewDataSource);
                this.shouldBind = false;
            }

            this.AddHandler(GridViewGroupPanelCell.RequestGroupActionEvent, new EventHandler<RequestGroupActionEventArgs>(this.OnGroupPanelCellRequestGroupAction));
            this.AddHandler(SelectionKeyEvent, new RoutedEventHandler(this.SelectionKeyPressed));
            this.ControlLoaded = true;

            bool needsColumnWidthCalculation = false;

            foreach (var c in this.Columns)
            {
                if (c.DataControl == null)
                {
                    c.DataControl = this;
                }

                // Only user-defined star-width columns, and only when AlternationCount is above 1,
                // trigger a single width recalculation after the loop.
                if (this.AlternationCount > 1 && !c.IsAutoGenerated)
                {
                    if (c.Width.IsStar)
                    {
                        needsColumnWidthCalculation = true;
                    }
                }
            }

            if (needsColumnWidthCalculation)
            {
                this.InternalColumns.InvalidateColumnWidthsCalculation();
            }

            this.frozenColumnsPreview = this.GetPreviewIndicator();

            var controlPanelItemsControl = this.GetTemplateChild("PART_ControlPanelItemsControl") as ItemsControl;
            if (null != controlPanelItemsControl)
            {
                controlPanelItemsControl.DataContext = this;
                controlPanelItemsControl.ItemsSource = ControlPanelItems;
            }
        }

        private GridViewNewRow FindGridViewNewRow()
        {
            GridViewNewRow newRow = null;
            // The new row may live inside the scroll viewer's template; the control's own
            // PART_AddNewRow is only a fallback, and null is returned if neither exists.
            if (this.ItemsScrollViewer != null)
            {
                newRow = this.ItemsScrollViewer.NewRow;
            }

            if (newRow == null)
            {
                newRow = this.GetTemplateChild("PART_AddNewRow") as GridViewNewRow;
            }

            return newRow;
        }

        private Binding GetBindingForColumnDescriptor(BindingExpression be)
        {
            Binding newBinding = new Binding() { Source = this };
            newBinding.Converter = be.ParentBinding.Converter;
            newBinding.ConverterCulture = be.ParentBinding.ConverterCulture;
            newBinding.ConverterParameter = be.ParentBinding.ConverterParameter;
            newBinding.Path = be.ParentBinding.Path;
            newBinding.TargetNullValue = be.ParentBinding.TargetNullValue;
            newBinding.FallbackValue = be.ParentBinding.FallbackValue;
            newBinding.Mode = be.ParentBinding.Mode;
            newBinding.UpdateSourceTrigger = be.ParentBinding.UpdateSourceTrigger;
            newBinding.StringFormat = be.ParentBinding.StringFormat;
            newBinding.BindsDirectlyToSource = be.ParentBinding.BindsDirectlyToSource;
            newBinding.NotifyOnValidationError = be.ParentBinding.NotifyOnValidationError;
            newBinding.ValidatesOnDataErrors = be.ParentBinding.ValidatesOnDataErrors;
            newBinding.ValidatesOnExceptions = be.ParentBinding.ValidatesOnExceptions;
            return newBinding;
        }

        private void ExecuteScheduledColumnWidthInits()
        {
            // Actions run in the order they were queued.
            foreach (Action action in this.initColumnWidthActions)
            {
                action();
            }

            this.initColumnWidthActions.Clear();
        }
    }
}
