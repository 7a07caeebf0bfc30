using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Threading;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.HeatMap;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The heat map control.
    /// </summary>
    [TelerikToolboxCategory( "Visualization" )]
    public sealed class RadHeatMap : Control
    {
        /// <summary>
        /// Identifies the <see cref="RowHeaders"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RowHeadersProperty;


        /// <summary>
        /// Identifies the <see cref="ColumnHeaders"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnHeadersProperty;


        /// <summary>
        /// Identifies the <see cref="RowsCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RowsCountProperty;


        /// <summary>
        /// Identifies the <see cref="ColumnsCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnsCountProperty;


        /// <summary>
        /// Identifies the <see cref="Definition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DefinitionProperty;


        /// <summary>
        /// Identifies the <see cref="ColumnHeaderSettings"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderSettingsProperty;


        /// <summary>
        /// Identifies the <see cref="RowHeaderSettings"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RowHeaderSettingsProperty;


        /// <summary>
        /// Identifies the <see cref="CellBorderThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CellBorderThicknessProperty;


        /// <summary>
        /// Identifies the <see cref="HoveredCellDataPoint"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredCellDataPointProperty;


        /// <summary>
        ///  Identifies the ShowToolTips dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowToolTipsProperty;


        /// <summary>
        /// Identifies the ToolTipSettings dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipSettingsProperty;


        /// <summary>
        /// Identifies the CellBorderColor dependency property.
        /// </summary>
        public static readonly DependencyProperty CellBorderColorProperty;


        /// <summary>
        /// Identifies the HoveredCellBorderColor dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredCellBorderColorProperty;


        /// <summary>
        /// Identifies the SelectedCellBorderColor dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedCellBorderColorProperty;


        /// <summary>
        /// Identifies the HoveredCellBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty HoveredCellBorderThicknessProperty;


        /// <summary>
        /// Identifies the SelectedCellBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedCellBorderThicknessProperty;


        /// <summary>
        /// Identifies the SelectionMode dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty;


        /// <summary>
        /// Identifies the DescriptionContent dependency property.
        /// </summary>
        public static readonly DependencyProperty DescriptionContentProperty;


        private static readonly DependencyPropertyKey RowHeadersPropertyKey;


        private static readonly DependencyPropertyKey ColumnHeadersPropertyKey;


        private static readonly DependencyPropertyKey RowsCountPropertyKey;


        private static readonly DependencyPropertyKey ColumnsCountPropertyKey;


        private HeatMapDefinition definitionCache;


        private HeatMapColumnHeaderSettings columnHeaderSettingsCache;


        private HeatMapRowHeaderSettings rowHeaderSettingsCache;


        private HeatMapSelectionMode selectionModeCache;


        static RadHeatMap()
        {
            // Definition, ColumnHeaderSettings, RowHeaderSettings and SelectionMode have change
            // callbacks that copy the new value into a private field, and their getters read that
            // field instead of calling GetValue. Any new path that changes these values must also
            // pass through those callbacks.
            DefinitionProperty = DependencyProperty.Register("Definition", typeof(HeatMapDefinition), typeof(RadHeatMap), new PropertyMetadata(null, DefinitionPropertyChanged));
            ColumnHeaderSettingsProperty = DependencyProperty.Register("ColumnHeaderSettings", typeof(HeatMapColumnHeaderSettings), typeof(RadHeatMap), new PropertyMetadata(null, ColumnHeaderSettingsPropertyChanged));
            RowHeaderSettingsProperty = DependencyProperty.Register("RowHeaderSettings", typeof(HeatMapRowHeaderSettings), typeof(RadHeatMap), new PropertyMetadata(null, RowHeaderSettingsPropertyChanged));
            // The three thickness properties share one coercion callback, so a negative value is
            // stored as 0.
            CellBorderThicknessProperty = DependencyProperty.Register("CellBorderThickness", typeof(int), typeof(RadHeatMap), new PropertyMetadata(0, null, CoerceCellBorderThickness));
            HoveredCellDataPointProperty = DependencyProperty.Register("HoveredCellDataPoint", typeof(HeatMapCellDataPoint), typeof(RadHeatMap), new PropertyMetadata(HoveredCellDataPointPropertyChanged));
            ShowToolTipsProperty = DependencyProperty.Register("ShowToolTips", typeof(bool), typeof(RadHeatMap), new PropertyMetadata());
            ToolTipSettingsProperty = DependencyProperty.Register("ToolTipSettings", typeof(HeatMapToolTipSettings), typeof(RadHeatMap), new PropertyMetadata(null));
            CellBorderColorProperty = DependencyProperty.Register("CellBorderColor", typeof(Color), typeof(RadHeatMap), new PropertyMetadata());
            HoveredCellBorderColorProperty = DependencyProperty.Register("HoveredCellBorderColor", typeof(Color), typeof(RadHeatMap), new PropertyMetadata());
            SelectedCellBorderColorProperty = DependencyProperty.Register("SelectedCellBorderColor", typeof(Color), typeof(RadHeatMap), new PropertyMetadata());
            HoveredCellBorderThicknessProperty = DependencyPropertyExtensions.Register("HoveredCellBorderThickness", typeof(int), typeof(RadHeatMap), new PropertyMetadata(0, null, CoerceCellBorderThickness));
            SelectedCellBorderThicknessProperty = DependencyPropertyExtensions.Register("SelectedCellBorderThickness", typeof(int), typeof(RadHeatMap), new PropertyMetadata(0, null, CoerceCellBorderThickness));
            SelectionModeProperty = DependencyPropertyExtensions.Register("SelectionMode", typeof(HeatMapSelectionMode), typeof(RadHeatMap), new PropertyMetadata(HeatMapSelectionMode.None, SelectionModePropertyChanged));
            DescriptionContentProperty = DependencyPropertyExtensions.Register("DescriptionContent", typeof(object), typeof(RadHeatMap), new PropertyMetadata(null));

            // Each read-only property is registered through a key. Only this class holds the key,
            // so only this class can set the value, through the private Set methods below.
            RowHeadersPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("RowHeaders", typeof(IList<HeatMapLabelInfo>), typeof(RadHeatMap), new PropertyMetadata());
            ColumnHeadersPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("ColumnHeaders", typeof(IList<HeatMapLabelInfo>), typeof(RadHeatMap), new PropertyMetadata());
            RowsCountPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("RowsCount", typeof(int), typeof(RadHeatMap), new PropertyMetadata());
            ColumnsCountPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("ColumnsCount", typeof(int), typeof(RadHeatMap), new PropertyMetadata());

            // The public identifiers are taken from the keys. This way bindings and styles see the
            // same property that the private setters write.
            RowHeadersProperty = RowHeadersPropertyKey.DependencyProperty;
            ColumnHeadersProperty = ColumnHeadersPropertyKey.DependencyProperty;
            RowsCountProperty = RowsCountPropertyKey.DependencyProperty;
            ColumnsCountProperty = ColumnsCountPropertyKey.DependencyProperty;

            // Maps the control to its default style, which is looked up by this type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadHeatMap), new FrameworkPropertyMetadata(typeof(RadHeatMap)));
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RadHeatMap"/> class.
        /// </summary>
        public RadHeatMap()
        {
            // Setting these through their properties fires the change callbacks. That subscribes
            // to LabelIntervalChanged and builds headers, so headers use default settings until
            // the caller replaces them.
            this.RowHeaderSettings = new HeatMapRowHeaderSettings();
            this.ColumnHeaderSettings = new HeatMapColumnHeaderSettings();
            this.ToolTipSettings = new HeatMapToolTipSettings();
        }


        /// <summary>
        /// Gets or sets the definition. The definition is used to
        /// extract the row-headers, column-headers and cell colors.
        /// </summary>
        [Description( "Gets or sets the definition. The definition is used to extract the row-headers, column-headers and cell colors." )]
        public HeatMapDefinition Definition
        {
            get
            {
                // Returns the value cached by the change callback, not GetValue. Until the
                // callback has run, this still holds the previous definition.
                return this.definitionCache;
            }
            set
            {
                this.SetValue( DefinitionProperty, value );
            }
        }


        /// <summary>
        /// Gets the row headers.
        /// </summary>
        [Description( "Gets the row headers." )]
        public IList<HeatMapLabelInfo> RowHeaders
        {
            get
            {
                return (IList<HeatMapLabelInfo>)this.GetValue( RowHeadersProperty );
            }
        }


        /// <summary>
        /// Gets the column headers.
        /// </summary>
        [Description( "Gets the column headers." )]
        public IList<HeatMapLabelInfo> ColumnHeaders
        {
            get
            {
                return (IList<HeatMapLabelInfo>)this.GetValue( ColumnHeadersProperty );
            }
        }


        /// <summary>
        /// Gets or sets the column-header settings.
        /// </summary>
        [Description( "Gets or sets the column-header settings." )]
        public HeatMapColumnHeaderSettings ColumnHeaderSettings
        {
            get
            {
                // Returns the cached value written by ColumnHeaderSettingsPropertyChanged.
                return this.columnHeaderSettingsCache;
            }
            set
            {
                this.SetValue( ColumnHeaderSettingsProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets the row-header settings.
        /// </summary>
        [Description( "Gets or sets the row-header settings." )]
        public HeatMapRowHeaderSettings RowHeaderSettings
        {
            get
            {
                // Returns the cached value written by RowHeaderSettingsPropertyChanged.
                return this.rowHeaderSettingsCache;
            }
            set
            {
                this.SetValue( RowHeaderSettingsProperty, value );
            }
        }


        /// <summary>
        /// Gets the number of rows.
        /// </summary>
        public int RowsCount
        {
            get
            {
                return (int)this.GetValue( RowsCountProperty );
            }
        }


        /// <summary>
        /// Gets the number of columns.
        /// </summary>
        public int ColumnsCount
        {
            get
            {
                return (int)this.GetValue( ColumnsCountProperty );
            }
        }


        /// <summary>
        /// Gets or sets the tool tip settings.
        /// </summary>
        [Description( "Gets or sets the tool tip settings." )]
        public HeatMapToolTipSettings ToolTipSettings
        {
            get
            {
                return (HeatMapToolTipSettings)this.GetValue( ToolTipSettingsProperty );
            }
            set
            {
                this.SetValue( ToolTipSettingsProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether tool tips should be shown.
        /// </summary>
        [Description("Gets or sets a value indicating whether tool tips should be shown.")]
        public bool ShowToolTips
        {
            get
            {
                return (bool)this.GetValue( ShowToolTipsProperty );
            }
            set
            {
                this.SetValue( ShowToolTipsProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets the thickness of the border of a cell.
        /// </summary>
        [Description("Gets or sets the thickness of the border of a cell.")]
        public int CellBorderThickness
        {
            get
            {
                return (int)GetValue( CellBorderThicknessProperty );
            }
            set
            {
                SetValue( CellBorderThicknessProperty, value );
            }
        }


        /// <summary>
        /// Gets the data point which corresponds to the currently hovered cell.
        /// </summary>
        [Description("Gets the data point which corresponds to the currently hovered cell.")]
        public HeatMapCellDataPoint HoveredCellDataPoint
        {
            get
            {
                return (HeatMapCellDataPoint)GetValue( HoveredCellDataPointProperty );
            }
            set
            {
                SetValue( HoveredCellDataPointProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets the color of the border of the hovered cell.
        /// </summary>
        [Description("Gets or sets the color of the border of the hovered cell.")]
        public Color CellBorderColor
        {
            get
            {
                return (Color)GetValue( CellBorderColorProperty );
            }
            set
            {
                SetValue( CellBorderColorProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets the color of the border of the hovered cell.
        /// </summary>
        [Description("Gets or sets the color of the border of the hovered cell.")]
        public Color HoveredCellBorderColor
        {
            get
            {
                return (Color)GetValue( HoveredCellBorderColorProperty );
            }
            set
            {
                SetValue( HoveredCellBorderColorProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets the color of the border of the selected cell.
        /// </summary>
        [Description("Gets or sets the color of the border of the selected cell.")]
        public Color SelectedCellBorderColor
        {
            get
            {
                return (Color)GetValue( SelectedCellBorderColorProperty );
            }
            set
            {
                SetValue( SelectedCellBorderColorProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets the border thickness of the hovered cell.
        /// </summary>
        [Description("Gets or sets the border thickness of the hovered cell.")]
        public int HoveredCellBorderThickness
        {
            get
            {
                return (int)GetValue( HoveredCellBorderThicknessProperty );
            }
            set
            {
                SetValue( HoveredCellBorderThicknessProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets the border thickness of the selected cell.
        /// </summary>
        [Description("Gets or sets the border thickness of the selected cell.")]
        public int SelectedCellBorderThickness
        {
            get
            {
                return (int)GetValue( SelectedCellBorderThicknessProperty );
            }
            set
            {
                SetValue( SelectedCellBorderThicknessProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets the selection mode.
        /// </summary>
        [Description("Gets or sets the selection mode.")]
        public HeatMapSelectionMode SelectionMode
        {
            get
            {
                // Returns the cached value written by SelectionModePropertyChanged.
                // UpdateSelection reads the same field.
                return this.selectionModeCache;
            }
            set
            {
                SetValue( SelectionModeProperty, value );
            }
        }


        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [Description("Gets or sets the description.")]
        public object DescriptionContent
        {
            get
            {
                return this.GetValue( DescriptionContentProperty );
            }
            set
            {
                this.SetValue( DescriptionContentProperty, value );
            }
        }


        /// <summary>
        /// Called when the control is initialized.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized( e );
            // Sets the default style key again after initialization, through StyleManager.
            StyleManager.SetDefaultStyleKey( this, typeof( RadHeatMap ) );
        }


        /// <summary>
        /// Returns a <see cref="System.Windows.Automation.Peers.AutomationPeer"/>
        /// for use by the automation infrastructure.
        /// </summary>
        /// <returns>
        /// The <see cref="System.Windows.Automation.Peers.AutomationPeer"/> subclass for 
        /// this control.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadHeatMapAutomationPeer( this );
        }
        #region Event Handlers


        /// <summary>
        /// Called when the <see cref="DefinitionProperty"/> has changed.
        /// </summary>
        /// <param name="sender">The heat map.</param>
        /// <param name="e">The event arguments.</param>
        private static void DefinitionPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            // The check compares references. Assigning the same definition object again does not
            // resubscribe and does not rebuild the headers.
            if( e.OldValue == e.NewValue )
            {
                return;
            }

            RadHeatMap heatMap = (RadHeatMap)sender;
            heatMap.OnDefinitionChanged( e.OldValue as HeatMapDefinition, e.NewValue as HeatMapDefinition );
        }


        /// <summary>
        /// Called when the <see cref="ColumnHeaderSettingsProperty"/> has changed.
        /// </summary>
        /// <param name="sender">The heat map.</param>
        /// <param name="e">The event arguments.</param>
        private static void ColumnHeaderSettingsPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            RadHeatMap heatMap = (RadHeatMap)sender;
            // The cache is written before the change handler runs, so code called from the handler
            // sees the new settings through the getter.
            heatMap.columnHeaderSettingsCache = e.NewValue as HeatMapColumnHeaderSettings;
            heatMap.ColumnHeaderSettingsChanged( e.OldValue as HeatMapColumnHeaderSettings, heatMap.columnHeaderSettingsCache );
        }


        /// <summary>
        /// Called when the <see cref="RowHeaderSettingsProperty"/> has changed.
        /// </summary>
        /// <param name="sender">The heat map.</param>
        /// <param name="e">The event arguments.</param>
        private static void RowHeaderSettingsPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            RadHeatMap heatMap = (RadHeatMap)sender;
            // The cache is written before the change handler runs, so UpdateRowHeaders reads the
            // new settings through the getter.
            heatMap.rowHeaderSettingsCache = e.NewValue as HeatMapRowHeaderSettings;
            heatMap.RowHeaderSettingsChanged( e.OldValue as HeatMapRowHeaderSettings, heatMap.rowHeaderSettingsCache );
        }


        /// <summary>
        /// Called when the <see cref="HoveredCellDataPointProperty"/> has changed.
        /// </summary>
        /// <param name="sender">The heat map.</param>
        /// <param name="e">The event arguments.</param>
        private static void HoveredCellDataPointPropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            RadHeatMap heatMap = (RadHeatMap)sender;
            heatMap.OnHoveredCellDataPointProperty( e.OldValue as HeatMapCellDataPoint, e.NewValue as HeatMapCellDataPoint );
        }


        /// <summary>
        /// Called when the a definition property is changed.
        /// </summary>
        /// <param name="oldDefinition">The old definition.</param>
        /// <param name="newDefinition">The new definition.</param>
        void OnDefinitionChanged( HeatMapDefinition oldDefinition, HeatMapDefinition newDefinition )
        {            
            // Unsubscribes from the old definition first. Without this, a replaced definition
            // would keep raising events into this control and keep the control reachable from it.
            if( oldDefinition != null )
            {
                oldDefinition.RowsChanged -= this.Definition_RowsChanged;
                oldDefinition.ColumnsChanged -= this.Definition_ColumnsChanged;
                oldDefinition.Reset -= this.Definition_Reset;
                oldDefinition.RowHeaderChanged -= this.Definition_RowHeaderChanged;
                oldDefinition.ColumnHeaderChanged -= this.Definition_ColumnHeaderChanged;                
            }

            // The cache must be assigned before the block below. That block and the Update methods
            // read this.Definition, which returns the cache.
            this.definitionCache = newDefinition;
            
            if( this.Definition != null )
            {
                this.Definition.RowsChanged += this.Definition_RowsChanged;
                this.Definition.ColumnsChanged += this.Definition_ColumnsChanged;
                this.Definition.Reset += this.Definition_Reset;
                this.Definition.RowHeaderChanged += this.Definition_RowHeaderChanged;
                this.Definition.ColumnHeaderChanged += this.Definition_ColumnHeaderChanged;
            }

            // Headers are rebuilt before the counts are published, so anything reacting to the
            // count change already finds matching header lists. With a null definition, both lists
            // become empty and both counts become 0.
            this.UpdateRowHeaders();
            this.UpdateColumnHeaders();

            this.SetRowsCount( this.Definition != null ? this.Definition.RowsCount : 0 );
            this.SetColumnsCount( this.Definition != null ? this.Definition.ColumnsCount : 0 );
        }


        /// <summary>
        /// Called when the <see cref="HoveredCellDataPointProperty"/> has changed.
        /// </summary>
        /// <param name="oldDataPoint">The OldValue of the dependency property.</param>
        /// <param name="newDataPoint">The NewValue of the dependency property.</param>
        void OnHoveredCellDataPointProperty( HeatMapCellDataPoint oldDataPoint, HeatMapCellDataPoint newDataPoint )
        {
            //
            // If some cell was hovered, unhover the associated header labels
            // 
            if( oldDataPoint != null )
            {
                // Header lists hold a label only for every LabelInterval-th index, so a cell index
                // maps to list position index / interval. For example, with an interval of 3, row
                // 6 maps to label 2, while rows 7 and 8 have no label and nothing is changed.
                // Without settings, the interval is taken as 1, matching UpdateRowHeaders.
                int stepYUnhover = ( this.RowHeaderSettings != null ? this.RowHeaderSettings.LabelInterval : 1 );

                // The old label is cleared before the new one is set. When both points share a row
                // or column, that label ends up hovered rather than cleared.
                if( oldDataPoint.RowIndex % stepYUnhover == 0 && oldDataPoint.RowIndex / stepYUnhover < this.RowHeaders.Count )
                {
                    this.RowHeaders[ oldDataPoint.RowIndex / stepYUnhover ].IsHovered = false;
                }

                int stepXUnhover = ( this.ColumnHeaderSettings != null ? this.ColumnHeaderSettings.LabelInterval : 1 );

                if( oldDataPoint.ColumnIndex % stepXUnhover == 0 && oldDataPoint.ColumnIndex / stepXUnhover < this.ColumnHeaders.Count )
                {
                    this.ColumnHeaders[ oldDataPoint.ColumnIndex / stepXUnhover ].IsHovered = false;
                }
            }

            //
            // If a cell is hovered, hover the corresponding row and column header labels
            // 
            if( newDataPoint != null )
            {
                // Uses the same index-to-position mapping as in the block above: position = index
                // / interval, and only when the index divides evenly.
                int stepY = ( this.RowHeaderSettings != null ? this.RowHeaderSettings.LabelInterval : 1 );

                if( newDataPoint.RowIndex % stepY == 0 )
                {
                    this.RowHeaders[ newDataPoint.RowIndex / stepY ].IsHovered = true;
                }

                int stepX = ( this.ColumnHeaderSettings != null ? this.ColumnHeaderSettings.LabelInterval : 1 );

                if( newDataPoint.ColumnIndex % stepX == 0 )
                {
                    this.ColumnHeaders[ newDataPoint.ColumnIndex / stepX ].IsHovered = true;
                }
            }
        }
        

        /// <summary>
        /// Called when the <see cref="RowHeaderSettings"/> property has changed.
        /// </summary>
        /// <param name="oldSettings">The OldValue of the dependency property.</param>
        /// <param name="newSettings">The NewValue of the dependency property.</param>
        void RowHeaderSettingsChanged(HeatMapRowHeaderSettings oldSettings, HeatMapRowHeaderSettings newSettings)
        {
            // Moves the LabelIntervalChanged subscription from the old settings object to the new
            // one, so only the current settings can trigger a rebuild.
            if ( oldSettings != null )
            {
                oldSettings.LabelIntervalChanged -= this.RowHeaderSettings_LabelIntervalChanged;
            }

            if ( newSettings != null )
            {
                newSettings.LabelIntervalChanged += this.RowHeaderSettings_LabelIntervalChanged;
            }

            // Rebuilds the labels because the interval or format may differ between the two
            // settings objects.
            this.UpdateRowHeaders();
        }


        /// <summary>
        /// Called when the <see cref="ColumnHeaderSettingsProperty"/> has changed.
        /// </summary>
        /// <param name="oldSettings">The OldValue of the dependency property.</param>
        /// <param name="newSettings">The NewValue of the dependency property.</param>
        void ColumnHeaderSettingsChanged( HeatMapColumnHeaderSettings oldSettings, HeatMapColumnHeaderSettings newSettings )
        {
            // Moves the LabelIntervalChanged subscription from the old settings object to the new
            // one, so only the current settings can trigger a rebuild.
            if( oldSettings != null )
            {
                oldSettings.LabelIntervalChanged -= this.ColumnHeaderSettings_LabelIntervalChanged;
            }

            if( newSettings != null )
            {
                newSettings.LabelIntervalChanged += this.ColumnHeaderSettings_LabelIntervalChanged;
            }

            // Rebuilds the labels because the interval or format may differ between the two
            // settings objects.
            this.UpdateColumnHeaders();
        }


        /// <summary>
        /// RowHeaderSettings labeling interval changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional event arguments.</param>
        void RowHeaderSettings_LabelIntervalChanged( object sender, EventArgs e )
        {
            // A new interval changes which indices get labels and their list positions, so the
            // whole list is rebuilt.
            UpdateRowHeaders();
        }


        /// <summary>
        /// ColumnHeaderSettings labeling interval changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional event arguments.</param>
        void ColumnHeaderSettings_LabelIntervalChanged( object sender, EventArgs e )
        {
            // A new interval changes which indices get labels and their list positions, so the
            // whole list is rebuilt.
            UpdateColumnHeaders();
        }


        /// <summary>
        /// Called when the Definition.Reset event is raised.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        void Definition_Reset( object sender, EventArgs e )
        {            
            // After a reset, both axes and both counts are rebuilt, because any part of the table
            // may have changed.
            this.UpdateRowHeaders();
            this.UpdateColumnHeaders();

            this.SetRowsCount( this.Definition != null ? this.Definition.RowsCount : 0 );
            this.SetColumnsCount( this.Definition != null ? this.Definition.ColumnsCount : 0 );
        }


        /// <summary>
        /// Called when the Definition.RowsChanged event is raised.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        void Definition_RowsChanged( object sender, HeatMap.TableChangedEventArgs e )
        {
            // Only the row axis is refreshed here. Column headers and the column count are left as
            // they are.
            this.UpdateRowHeaders();
            this.SetRowsCount( this.Definition != null ? this.Definition.RowsCount : 0 );
        }


        /// <summary>
        /// Called when the Definition.ColumnsChanged event is raised.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        void Definition_ColumnsChanged( object sender, HeatMap.TableChangedEventArgs e )
        {
            // Only the column axis is refreshed here. Row headers and the row count are left as
            // they are.
            this.UpdateColumnHeaders();
            this.SetColumnsCount( this.Definition != null ? this.Definition.ColumnsCount : 0 );
        }


        /// <summary>
        /// Called when the Definition.RowHeaderChanged event is raised.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        void Definition_RowHeaderChanged( object sender, HeaderChangedEventArgs e )
        {
            // The whole row label list is rebuilt, not just the one that changed, because labels
            // are positioned by interval.
            this.UpdateRowHeaders();
        }


        /// <summary>
        /// Called when the Definition.ColumnHeaderChanged event is raised.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        void Definition_ColumnHeaderChanged( object sender, HeaderChangedEventArgs e )
        {
            this.UpdateColumnHeaders();
        }


        #endregion


        #region Updating Properties


        /// <summary>
        /// Updates the row headers.
        /// </summary>
        void UpdateRowHeaders()
        {
            // A new list is built on every call and assigned as a new reference, so the property
            // change is raised even when the contents are equal. It is empty, never null, when
            // there is no definition or there are no rows.
            List<HeatMapLabelInfo> la = new List<HeatMapLabelInfo>();

            if( this.Definition != null && this.Definition.RowsCount != 0 )
            {
                int stepY = ( this.RowHeaderSettings != null ? this.RowHeaderSettings.LabelInterval : 1 );

                for( int i = 0; i < this.Definition.RowsCount; i++ )
                {
                    // Keeps indices 0, step, 2*step and so on. For example, 10 rows with an
                    // interval of 4 give labels for rows 0, 4 and 8, at positions 0, 1 and 2.
                    // Index stores the original row so a label can be matched back to its row.
                    if( i % stepY == 0 )
                    {
                        HeatMapLabelInfo l = new HeatMapLabelInfo();
                        l.LabelText = this.GetFormattedRowHeader( i );
                        l.Index = i;

                        la.Add( l );
                    }
                }
            }

            this.SetRowHeaders( la );
        }


        /// <summary>
        /// Updates the column headers.
        /// </summary>
        void UpdateColumnHeaders()
        {
            // A new list is built on every call and assigned as a new reference, so the property
            // change is raised. It is empty, never null, when there is no definition or there are
            // no columns.
            List<HeatMapLabelInfo> la = new List<HeatMapLabelInfo>();

            if( this.Definition != null && this.Definition.ColumnsCount != 0 )
            {
                int stepX = ( this.ColumnHeaderSettings != null ? this.ColumnHeaderSettings.LabelInterval : 1 );

                for( int i = 0; i < this.Definition.ColumnsCount; i++ )
                {
                    // Keeps every stepX-th column. Index stores the original column, and list
                    // position = column / stepX, which the hover logic relies on.
                    if( i % stepX == 0 )
                    {
                        HeatMapLabelInfo l = new HeatMapLabelInfo();
                        l.LabelText = this.GetFormattedColumnHeader( i );
                        l.Index = i;

                        la.Add( l );
                    }
                }
            }

            this.SetColumnHeaders( la );
        }


        /// <summary>
        /// Sets the row headers.
        /// </summary>
        /// <param name="value">The value.</param>
        void SetRowHeaders( IList<HeatMapLabelInfo> value )
        {
            this.SetValue( RowHeadersPropertyKey, value );
        }


        /// <summary>
        /// Sets the column headers.
        /// </summary>
        /// <param name="value">The value.</param>
        void SetColumnHeaders( IList<HeatMapLabelInfo> value )
        {
            this.SetValue( ColumnHeadersPropertyKey, value );
        }


        /// <summary>
        /// Sets the rows count.
        /// </summary>
        /// <param name="value">The rows count.</param>
        void SetRowsCount(int value)
        {
            this.SetValue(RowsCountPropertyKey, value);
        }


        /// <summary>
        /// Sets the columns count.
        /// </summary>
        /// <param name="value">The columns count.</param>
        void SetColumnsCount( int value )
        {
            this.SetValue(ColumnsCountPropertyKey, value);
        }


        #endregion

        
        /// <summary>
        /// Coerces the cell border thickness.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="baseValue">The base value.</param>
        /// <returns></returns>
        static object CoerceCellBorderThickness( DependencyObject element, object baseValue )
        {
            int thickness = (int)baseValue;
            // Negative values become 0. For example, -2 is stored as 0, while 3 is kept as 3.
            int resultThickness = Math.Max(0, thickness);

            return resultThickness;
        }


        /// <summary>
        /// Formats the header.
        /// </summary>
        /// <param name="header">The header.</param>
        /// <param name="format">The format.</param>
        /// <returns></returns>
        static string FormatHeader( object header, string format )
        {
            // The format is placed inside a composite format item. For example, "N2" gives
            // "{0:N2}". The current thread culture decides separators and similar details, so
            // labels follow that culture at the time they are built, not when it later changes.
            string str = string.Format( Thread.CurrentThread.CurrentCulture, "{0:" + format + "}", header );

            return str;
        }


        /// <summary>
        /// Gets the formatted row header.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        string GetFormattedRowHeader( int index )
        {
            // Called only from UpdateRowHeaders after Definition was checked for null, with an
            // index below RowsCount.
            object headerObject = this.Definition.GetRowHeader( index );
            // Without settings, no format is applied.
            string format = this.RowHeaderSettings != null ? this.RowHeaderSettings.LabelFormat : null;

            string header = FormatHeader( headerObject, format );
 
            return header;
        }


        /// <summary>
        /// Gets the formatted column header.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        string GetFormattedColumnHeader( int index )
        {
            // Called only from UpdateColumnHeaders after Definition was checked for null, with an
            // index below ColumnsCount.
            object headerObject = this.Definition.GetColumnHeader( index );
            string format = this.ColumnHeaderSettings != null ? this.ColumnHeaderSettings.LabelFormat : null;

            string header = FormatHeader( headerObject, format );

            return header;
        }


        #region Mouse Interaction


        protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e )
        {
            base.OnMouseLeftButtonDown( e );

            // Selection goes by the hovered cell, so a click outside any cell, while
            // HoveredCellDataPoint is null, changes nothing.
            if( this.HoveredCellDataPoint != null )
            {
                this.UpdateSelection( this.HoveredCellDataPoint );
            }
        }


        private static void SelectionModePropertyChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
        {
            RadHeatMap hm = (RadHeatMap)sender;
            // Keeps the cache in step with the property, because UpdateSelection reads only the
            // cache.
            hm.selectionModeCache = (HeatMapSelectionMode)e.NewValue;
        }


        /// <summary>
        /// Updates the selection.
        /// </summary>
        /// <param name="dataPoint">The data point.</param>
        void UpdateSelection( HeatMapCellDataPoint dataPoint )
        {
            if( this.selectionModeCache == HeatMapSelectionMode.None )
            {
                return;
            }

            // Cells with no data item cannot be selected.
            if( this.Definition != null && dataPoint.DataItem != null )
            {
                IList selectedItems = this.Definition.SelectedItems;

                if( selectedItems == null )
                {
                    // If the definition has no collection yet, a new one is created and then
                    // stored back below.
                    selectedItems = new ObservableCollection<object>();
                }

                // Membership is tested before any change, because SingleDataItem mode clears the
                // list before deciding.
                bool is_selected = selectedItems.Contains( dataPoint.DataItem );

                if( this.selectionModeCache == HeatMapSelectionMode.SingleDataItem )
                {
                    // In single mode, clicking an already selected item leaves nothing selected.
                    // Clicking any other item replaces the selection with that item alone.
                    selectedItems.Clear();

                    if( !is_selected )
                    {
                        selectedItems.Add( dataPoint.DataItem );
                    }
                }
                else
                {
                    // Other non-None modes toggle only the clicked item and leave the rest of the
                    // selection as it is.
                    if( is_selected )
                    {
                        selectedItems.Remove( dataPoint.DataItem );
                    }
                    else
                    {
                        selectedItems.Add( dataPoint.DataItem );
                    }
                }

                // The collection is assigned back so that a newly created collection is stored on
                // the definition. When the existing collection was edited in place, the same
                // reference is assigned again.
                this.Definition.SelectedItems = selectedItems;
            }
        }


        #endregion
    }
}
