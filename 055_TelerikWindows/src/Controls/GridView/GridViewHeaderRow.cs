/*
 * Acts as the header row of a grid view. It creates header cells and header indent cells, never
 * takes part in selection, and binds itself to its owning data control's row indicator visibility
 * and horizontal scroll offset. Once the template is applied with a data control present, it
 * follows the control's items collection to keep the indent level equal to the number of group
 * descriptors. It also shows or hides a filter row placeholder according to the filtering
 * settings. Layout measures with unbounded width, then arranges the first visual child shifted
 * left by the scroll offset and clips to the row's own bounds. Column removals and filtering
 * changes discard the cells panel's cached minimum row height.
 */
using System;
using System.Collections.Specialized;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Data;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
namespace Telerik.Windows.Controls.GridView
{
	[TemplatePart(Name = "PART_DataCellsPresenter", Type = typeof(DataCellsPresenter))]
	[TemplatePart(Name = "PART_IndicatorPresenter", Type = typeof(Border))]
	public class GridViewHeaderRow : GridViewRowItem
	{
		/// <summary>
		/// Taken from the template part PART_CommonHeaderPresenter; it is null when the template
		/// lacks that part, and each use here checks for null first.
		/// </summary>
		internal CommonHeaderPresenter CommonHeaderPresenter
		{
			get;
			private set;
		}


		/// <summary>
		/// Taken from PART_OuterGrid; UpdateFieldFilterPlaceholderVisibility sets the height of its
		/// second row definition.
		/// </summary>
		private Grid outerGrid;
		/// <summary>
		/// Defaults to Collapsed and becomes Visible only in filter row mode with filtering
		/// allowed.
		/// </summary>
		public static readonly DependencyProperty FieldFilterPlaceholderVisibilityProperty = DependencyProperty.Register("FieldFilterPlaceholderVisibility", typeof(Visibility), typeof(GridViewHeaderRow), new PropertyMetadata(Visibility.Collapsed));

		public Visibility FieldFilterPlaceholderVisibility
		{
			get
			{
				return (Visibility)this.GetValue(GridViewHeaderRow.FieldFilterPlaceholderVisibilityProperty);
			}
			set
			{
				this.SetValue(GridViewHeaderRow.FieldFilterPlaceholderVisibilityProperty, value);
			}
		}


		/// <summary>
		/// Kept private and given no CLR wrapper; it exists so that binding it to the data
		/// control's scroll offset fires the change callback below.
		/// </summary>
		private static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(GridViewHeaderRow), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(GridViewHeaderRow.OnHorizontalOffsetChanged)));

		/// <summary>
		/// Each scroll offset change invalidates arrange, so ArrangeOverride runs again and moves
		/// the content by the new offset.
		/// </summary>
		private static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{

			GridViewHeaderRow gridViewHeaderRow = d as GridViewHeaderRow;
			if (gridViewHeaderRow != null)
			{
				gridViewHeaderRow.InvalidateArrange();
			}
		}


		public GridViewHeaderRow()
		{
			// Keeps the header row out of keyboard tab navigation.
			base.IsTabStop = false;
		}
		static GridViewHeaderRow()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewHeaderRow), new FrameworkPropertyMetadata(typeof(GridViewHeaderRow)));
		}
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Also registers the default style key with StyleManager, so theme lookups resolve
			// against this type.
			StyleManager.SetDefaultStyleKey(this, typeof(GridViewHeaderRow));
		}
		internal override GridViewCellBase CreateItem()
		{
			return new GridViewHeaderCell();
		}
		public override ContentControl CreateIndentItem()
		{
			return new GridViewHeaderIndentCell();
		}
		/// <summary>
		/// The header row can never be selected.
		/// </summary>
		protected internal override bool IsSelectable()
		{
			return false;
		}
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Both lookups use as-casts, so a missing part yields null rather than an exception.
			this.CommonHeaderPresenter = (base.GetTemplateChild("PART_CommonHeaderPresenter") as CommonHeaderPresenter);
			this.outerGrid = (base.GetTemplateChild("PART_OuterGrid") as Grid);
			// Without a data control, none of the bindings, the indent level or the items
			// subscription are set up here.
			if (this.GridViewDataControl != null)
			{
				Binding binding = new Binding("RowIndicatorVisibility");
				binding.Source = this.GridViewDataControl;
				base.SetBinding(GridViewHeaderRow.RowIndicatorVisibilityProperty, binding);
				// For example, two group descriptors give an indent level of 2.
				this.IndentLevel = this.GridViewDataControl.GroupDescriptors.Count;
				Binding horizontalOffsetBinding = new Binding("HorizontalScrollOffset");
				horizontalOffsetBinding.Source = this.GridViewDataControl;
				base.SetBinding(GridViewHeaderRow.HorizontalOffsetProperty, horizontalOffsetBinding);
				if (this.GridViewDataControl.Items != null)
				{
					// Removing before adding keeps a single subscription when the template is
					// applied more than once.
					this.GridViewDataControl.Items.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnDataControlItemsCollectionChanged);
					this.GridViewDataControl.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnDataControlItemsCollectionChanged);
				}
				this.UpdateFieldFilterPlaceholderVisibility();
			}
		}
		private void OnDataControlItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// The collection may raise events off the UI thread; the indent level is then updated
			// through a queued dispatcher call instead of directly.
			if (base.Dispatcher.CheckAccess())
			{
				this.UpdateIndentLevel();
				return;
			}
			base.Dispatcher.BeginInvoke(new Action(delegate
			{
				this.UpdateIndentLevel();
			}), new object[0]);
		}
		private void UpdateIndentLevel()
		{
			if (this.GridViewDataControl != null)
			{
				this.IndentLevel = this.GridViewDataControl.GroupDescriptors.Count;
			}
		}
		/// <summary>
		/// The placeholder row gets a star height only when a data control exists, uses FilterRow
		/// mode and allows filtering; otherwise it gets zero pixels.
		/// </summary>
		private void UpdateFieldFilterPlaceholderVisibility()
		{
            GridLength height;
			if (this.GridViewDataControl != null && this.GridViewDataControl.FilteringMode == FilteringMode.FilterRow && this.GridViewDataControl.IsFilteringAllowed)
			{
				this.FieldFilterPlaceholderVisibility = Visibility.Visible;
                height = new GridLength(1.0, GridUnitType.Star);
			}
			else
			{
				this.FieldFilterPlaceholderVisibility = Visibility.Collapsed;
                height = new GridLength(0.0, GridUnitType.Pixel);
			}
            // Templates whose outer grid has fewer than two rows get only the property change.
            if (this.outerGrid != null && this.outerGrid.RowDefinitions.Count >= 2)
            {
                this.outerGrid.RowDefinitions[1].Height = height;
            }
		}
		/// <summary>
		/// Detaches from the old control's items before refreshing the placeholder, running the
		/// base logic and reapplying the style.
		/// </summary>
		internal override void OnGridViewDataControlChanged(GridViewDataControl oldDataControl, GridViewDataControl newDataControl)
		{
			if (oldDataControl != null && oldDataControl.Items != null)
			{
				oldDataControl.Items.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnDataControlItemsCollectionChanged);
			}
			this.UpdateFieldFilterPlaceholderVisibility();
			base.OnGridViewDataControlChanged(oldDataControl, newDataControl);
			this.ApplyStyle();
		}
		/// <summary>
		/// The panel caches a pair of a column and a height. The cache is cleared when its column
		/// is removed or replaced, and on reset or any other action. Adding columns leaves it
		/// untouched.
		/// </summary>
		protected internal override void OnColumnsChanged(System.Collections.ObjectModel.ObservableCollection<GridViewColumn> columns, NotifyCollectionChangedEventArgs e)
		{
			base.OnColumnsChanged(columns, e);
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					break;
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
					if (this.CellsPresenter != null && this.CellsPresenter.GridViewCellsPanel != null)
					{
						Pair<GridViewColumn, double> minRowHeight = this.CellsPresenter.GridViewCellsPanel.MinRowHeight;
						if (minRowHeight != null)
						{
							// Stops at the first match, because one reset is enough.
							foreach (object current in e.OldItems)
							{
								if (object.Equals(current, minRowHeight.First))
								{
									this.ResetMinRowHeightDictionary();
									return;
								}
							}
						}
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					this.ResetMinRowHeightDictionary();
					break;
				// Move and any other action also clear the cache.
				default:
					this.ResetMinRowHeightDictionary();
					break;
			}
		}
		protected override Size ArrangeOverride(Size finalSize)
		{
			// Only the first visual child, the template root, is arranged by this override.
			UIElement firstChild = (VisualTreeHelper.GetChildrenCount(this) > 0) ? (VisualTreeHelper.GetChild(this, 0) as UIElement) : null;
			if (firstChild != null)
			{
				Rect finalRect = new Rect(finalSize);
				if (this.GridViewDataControl != null)
				{
					// A negative X moves the content left, e.g. an offset of 120 places it at
					// -120, so headers line up with the scrolled cells.
					finalRect.X = -this.GridViewDataControl.HorizontalScrollOffset;
					// For example, a final width of 400, a panel width of 700 and a panel offset
					// of 20 give 720; the scroll host's extent can widen it further.
					finalRect.Width = Math.Max(finalSize.Width, this.GridViewDataControl.CellsPanelActualWidth + this.GridViewDataControl.CellsPanelHorizontalOffset);
					if (this.GridViewDataControl != null && this.GridViewDataControl.InternalScrollHost != null)
					{
						finalRect.Width = Math.Max(finalRect.Width, this.GridViewDataControl.InternalScrollHost.ExtentWidth);
					}
				}
				firstChild.Arrange(finalRect);
			}
			// Clipping to the row's own size hides the parts of the wider, shifted child that fall
			// outside the row.
			base.Clip = new RectangleGeometry
			{
				Rect = new Rect(0.0, 0.0, finalSize.Width, finalSize.Height)
			};
			return finalSize;
		}
		internal Size DesiredSizeInternal
		{
			get;
			set;
		}
		protected override Size MeasureOverride(Size availableSize)
		{
			Size size = availableSize;
			// Measures with infinite width so the cells report their full natural width, which is
			// kept unclipped in DesiredSizeInternal.
			size.Width = double.PositiveInfinity;
			Size result;
			this.DesiredSizeInternal = (result = base.MeasureOverride(size));
			// With no items, the width grows to the scroll host's extent and the virtualizing
			// panel is re-measured. Otherwise it is capped at the available width, e.g. a natural
			// 900 in 600 available gives 600.
			if (this.GridViewDataControl != null && this.GridViewDataControl.Items.IsEmpty && this.GridViewDataControl.InternalScrollHost != null)
			{
				result.Width = Math.Max(result.Width, this.GridViewDataControl.InternalScrollHost.ExtentWidth);
				if (this.GridViewDataControl.VirtualizingPanel != null)
				{
					this.GridViewDataControl.VirtualizingPanel.InvalidateMeasure();
				}
			}
			else
			{
				result.Width = Math.Min(availableSize.Width, result.Width);
			}
			return result;
		}
		/// <summary>
		/// The data control's HeaderRowStyle wins when set. Otherwise the local style and theme are
		/// cleared and the control's theme is copied. Without a data control, nothing changes.
		/// </summary>
		internal void ApplyStyle()
		{
			if (this.GridViewDataControl != null)
			{
				if (this.GridViewDataControl.HeaderRowStyle != null)
				{
					base.Style = this.GridViewDataControl.HeaderRowStyle;
					return;
				}
				base.ClearValue(FrameworkElement.StyleProperty);
				base.ClearValue(StyleManager.ThemeProperty);
				StyleManager.SetTheme(this, StyleManager.GetTheme(this.GridViewDataControl));
			}
		}
		internal override void PrepareCell(GridViewCellBase cellBase, GridViewColumn column)
		{
			base.PrepareCell(cellBase, column);
			GridViewHeaderCell gridViewHeaderCell = cellBase as GridViewHeaderCell;
			if (gridViewHeaderCell != null)
			{
				gridViewHeaderCell.Prepare();
			}
		}
		internal override void ClearCell(GridViewCellBase cellBase, GridViewColumn column)
		{
			base.ClearCell(cellBase, column);
			GridViewHeaderCell gridViewHeaderCell = cellBase as GridViewHeaderCell;
			if (gridViewHeaderCell != null)
			{
				gridViewHeaderCell.Clear(column);
			}
		}
		/// <summary>
		/// Holds the last indent passed to AlignToExpanderRows.
		/// </summary>
		private double expanderIndent = 0.0;
		/// <summary>
		/// Sets only the left margin of PART_DataCellsPresenter, keeping the other three. The
		/// indent is still stored when that part is not found.
		/// </summary>
		internal void AlignToExpanderRows(double indent)
		{
			this.expanderIndent = indent;
			FrameworkElement frameworkElement = this.GetChildByName("PART_DataCellsPresenter");
			if (frameworkElement == null)
			{
				return;
			}
			frameworkElement.Margin = new Thickness(this.expanderIndent, frameworkElement.Margin.Top, frameworkElement.Margin.Right, frameworkElement.Margin.Bottom);
		}
		internal override void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
		{
			base.NotifyPropertyChanged(d, propertyName, e, target);
			// Header cells get the notification only when the target covers column headers; the
			// common header presenter gets it whenever it exists.
			if (GridViewPropertyUpdater.ShouldUpdateColumnHeaders(target))
			{
				DataCellsPresenter cellsPresenter = this.CellsPresenter;
				if (cellsPresenter != null)
				{
					cellsPresenter.NotifyCellsPropertyChanged(d, propertyName, e, target);
				}
			}
			if (this.CommonHeaderPresenter != null)
			{
				this.CommonHeaderPresenter.NotifyCellsPropertyChanged(propertyName, e);
			}
			// Either property decides whether the filter row exists, so the cached minimum height
			// is dropped and the placeholder recomputed.
			if (e.Property == GridViewDataControl.FilteringModeProperty || e.Property == GridViewDataControl.IsFilteringAllowedProperty)
			{
				this.ResetMinRowHeightDictionary();
				this.UpdateFieldFilterPlaceholderVisibility();
			}
		}
		private void ResetMinRowHeightDictionary()
		{
			if (this.CellsPresenter != null && this.CellsPresenter.GridViewCellsPanel != null)
			{
				// Setting null discards the cached column and height pair.
				this.CellsPresenter.GridViewCellsPanel.MinRowHeight = null;
			}
		}
		protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
		{
			// The header row peer is created only when attached to a data control; otherwise the
			// base peer is used.
			if (this.GridViewDataControl != null)
			{
				return new GridViewHeaderRowAutomationPeer(this);
			}
			return base.OnCreateAutomationPeer();
		}
		/// <summary>
		/// Does nothing when the template has no common header presenter.
		/// </summary>
		internal void RefreshMergedHeaders()
		{
			if (this.CommonHeaderPresenter != null)
			{
				this.CommonHeaderPresenter.RefreshCommonHeaders();
			}
		}
	}
}
