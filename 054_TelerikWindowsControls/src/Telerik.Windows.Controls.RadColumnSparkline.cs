/*
 * Draws a column sparkline whose columns are laid out by the ColumnsPanel inside its
 * ColumnsContainer template part. The control keeps that panel in step with its own state. The
 * data point count is pushed after the template is applied and after every data change.
 * Virtualization, zoom and the visible X origin are copied in UpdateItemsPanelsZoomSettings, and
 * changing ColumnWidthPercent triggers UpdateItemsPanels. The data view wraps source items as
 * SparklineColumnDataPoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Controls
{
    [TemplatePart(Name = "PART_IndicatorsContainer", Type = typeof(ColumnsContainer))]
    [TelerikToolboxCategory("Visualization")]
    public class RadColumnSparkline : RadItemDrawnSparklineBase
    {
        /// <summary>
        /// Defaults to 0.9; any change re-runs UpdateItemsPanels so the panels are refreshed with
        /// the new value.
        /// </summary>
        public static readonly DependencyProperty ColumnWidthPercentProperty = DependencyProperty.Register("ColumnWidthPercent", typeof(double), typeof(RadColumnSparkline), new PropertyMetadata(0.9, OnColumnWidthPercentPropertyChanged));
        public static readonly DependencyProperty ColumnLayoutModeProperty = DependencyProperty.Register("ColumnLayoutMode", typeof(ColumnLayoutMode), typeof(RadColumnSparkline), new PropertyMetadata());

        static RadColumnSparkline()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadColumnSparkline), new FrameworkPropertyMetadata(typeof(RadColumnSparkline)));
        }

        public RadColumnSparkline()
        {
        }

        [Description("Gets or sets the ColumnWidthPercent")]
        public double ColumnWidthPercent
        {
            get
            {
                return (double) GetValue(ColumnWidthPercentProperty);
            }
            set
            {
                SetValue(ColumnWidthPercentProperty, value);
            }
        }

        [Description("Gets or sets the ColumnLayoutMode")]
        public ColumnLayoutMode ColumnLayoutMode
        {
            get
            {
                return (ColumnLayoutMode) GetValue(ColumnLayoutModeProperty);
            }
            set
            {
                SetValue(ColumnLayoutModeProperty, value);
            }
        }

        /// <summary>
        /// Null while IndicatorsContainer is null. The cast expects that part to be a
        /// ColumnsContainer, as the TemplatePart attribute declares.
        /// </summary>
        private ColumnsPanel ColumnsPanel
        {
            get
            {
                if (this.IndicatorsContainer != null)
                {
                    return (this.IndicatorsContainer as ColumnsContainer).ColumnsPanel;
                }
                return null;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Covers data that arrived before the template existed: OnDataChanged could not reach
            // the panel then, so the count is pushed here once it can.
            var panel = this.ColumnsPanel;
            var visualDataPoints = this.VisualDataPoints;
            if (panel != null && visualDataPoints != null)
            {
                panel.DataPointsCount = visualDataPoints.Count();
            }
        }

        internal override IDataPointsCollectionView<SparkDataPoint> GenerateDataPointsView(IEnumerable newSource)
        {            
            // Wraps each source item as a SparklineColumnDataPoint, so the view holds
            // column-specific points.
            return new DataPointsCollectionView<SparklineColumnDataPoint>(newSource);
        }

        internal override void UpdateItemsPanelsZoomSettings()
        {
            base.UpdateItemsPanelsZoomSettings();

            var panel = this.ColumnsPanel;
            if (panel != null)
            {
                // Copied so the panel positions and virtualizes columns using the same zoom and
                // visible X origin as the sparkline.
                panel.IsVirtualizationEnabled = this.IsVirtualizationEnabled;
                panel.ZoomFactor = this.ZoomFactor;
                panel.PanelOffset = this.VisibleXRangeOrigin;
            }
        }

        protected override void OnDataChanged()
        {
            base.OnDataChanged();

            var panel = this.ColumnsPanel;
            var visualDataPoints = this.VisualDataPoints;
            if (panel != null && visualDataPoints != null)
            {
                // Count() enumerates the view again, so the panel gets the current number of
                // points after each change.
                panel.DataPointsCount = visualDataPoints.Count();
            }
        }

        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadColumnSparkline));
        }

        /// <summary>
        /// The property is registered on RadColumnSparkline, so the sender is always this type or a
        /// subclass.
        /// </summary>
        private static void OnColumnWidthPercentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadColumnSparkline).UpdateItemsPanels();
        }
    }
}
