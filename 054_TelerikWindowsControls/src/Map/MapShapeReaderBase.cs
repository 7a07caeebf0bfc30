/*
 * Common base for map shape readers, configured through dependency properties. A derived reader
 * builds FrameworkElements and passes them to AddItemsToLayer. That method attaches tooltips and,
 * when there is no error and a layer is set, adds the shapes to the layer's Items, first clearing
 * it if ClearLayer is true. The protected virtual On* methods raise the preview and completion
 * events for subclasses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Freezable, so the reader can take part in property inheritance and binding.
    /// </summary>
    public abstract class MapShapeReaderBase : Freezable
    {
        /// <summary>
        /// Defaults to true, so each load replaces the layer's existing items unless this is turned
        /// off.
        /// </summary>
        public static readonly DependencyProperty ClearLayerProperty =
            DependencyProperty.Register("ClearLayer", typeof(bool), typeof(MapShapeReaderBase), new PropertyMetadata(true));

        public bool ClearLayer
        {
            get { return (bool)GetValue(ClearLayerProperty); }
            set { SetValue(ClearLayerProperty, value); }
        }

        /// <summary>
        /// Target layer; when it is null, AddItemsToLayer only sets tooltips.
        /// </summary>
        public InformationLayer Layer { get; set; }

        public static readonly DependencyProperty ExtendedPropertySetProperty =
            DependencyProperty.Register("ExtendedPropertySet", typeof(ExtendedPropertySet), typeof(MapShapeReaderBase), new PropertyMetadata(null));

        public ExtendedPropertySet ExtendedPropertySet
        {
            get { return (ExtendedPropertySet)GetValue(ExtendedPropertySetProperty); }
            set { SetValue(ExtendedPropertySetProperty, value); }
        }

        public static readonly DependencyProperty ToolTipFormatProperty =
            DependencyProperty.Register("ToolTipFormat", typeof(string), typeof(MapShapeReaderBase), new PropertyMetadata(null));

        public string ToolTipFormat
        {
            get { return (string)GetValue(ToolTipFormatProperty); }
            set { SetValue(ToolTipFormatProperty, value); }
        }

        public static readonly DependencyProperty ToolTipTemplateProperty =
            DependencyProperty.Register("ToolTipTemplate", typeof(DataTemplate), typeof(MapShapeReaderBase), new PropertyMetadata(null));

        public DataTemplate ToolTipTemplate
        {
            get { return (DataTemplate)GetValue(ToolTipTemplateProperty); }
            set { SetValue(ToolTipTemplateProperty, value); }
        }

        public static readonly DependencyProperty PointTemplateProperty =
            DependencyProperty.Register("PointTemplate", typeof(DataTemplate), typeof(MapShapeReaderBase), new PropertyMetadata(null));

        public DataTemplate PointTemplate
        {
            get { return (DataTemplate)GetValue(PointTemplateProperty); }
            set { SetValue(PointTemplateProperty, value); }
        }

        /// <summary> 
        /// Gets or sets the style applied to the toolTip.
        /// </summary> 
        public static readonly DependencyProperty ToolTipStyleProperty =
            DependencyProperty.Register("ToolTipStyle", typeof(Style), typeof(MapShapeReaderBase), null);

        [Description("Gets or sets the style applied to the toolTip.")]
        public Style ToolTipStyle
        {
            get { return (Style)GetValue(ToolTipStyleProperty); }
            set { SetValue(ToolTipStyleProperty, value); }
        }

        /// <summary> 
        /// Gets or sets the CoordinateConverter applied to the reader.
        /// </summary> 
        public static readonly DependencyProperty CoordinateConverterProperty =
            DependencyProperty.Register("CoordinateConverter", typeof(ICoordinateConverter), typeof(MapShapeReaderBase), null);

        /// <summary>
        /// The coordinate converter is stored here; how it is applied is left to derived readers.
        /// </summary>
        [Description("Gets or sets the CoordinateConverter applied to the reader.")]
        public ICoordinateConverter CoordinateConverter
        {
            get { return (ICoordinateConverter)GetValue(CoordinateConverterProperty); }
            set { SetValue(CoordinateConverterProperty, value); }
        }

        public event ReadShapesCompletedEventHandler ReadCompleted;

        public event PreviewReadShapesCompletedEventHandler PreviewReadCompleted;

        /// <summary>
        /// Raises PreviewReadCompleted only when there are subscribers; derived readers call it.
        /// </summary>
        protected virtual void OnPreviewReadCompleted(PreviewReadShapesCompletedEventArgs previewReadCompletedArgs)
        {
            if (this.PreviewReadCompleted != null)
            {
                this.PreviewReadCompleted(this, previewReadCompletedArgs);
            }
        }

        /// <summary>
        /// Raises ReadCompleted only when there are subscribers.
        /// </summary>
        protected virtual void OnReadCompleted(ReadShapesCompletedEventArgs eventArgs)
        {
            if (this.ReadCompleted != null)
            {
                this.ReadCompleted(this, eventArgs);
            }
        }
        protected override Freezable CreateInstanceCore()
        {
            return null;
        }

        /// <summary>
        /// Any one of the three tooltip settings is enough to give every shape a tooltip.
        /// </summary>
        protected void AddItemsToLayer(Exception error, List<FrameworkElement> shapeList)
        {
            bool hasToolTipTemplate = this.ToolTipTemplate != null || this.ToolTipFormat != null || this.ToolTipStyle != null;

            if (shapeList != null)
            {
                if (hasToolTipTemplate)
                {
                    foreach (FrameworkElement element in shapeList)
                    {
                        this.SetToolTip(element);
                    }
                }
            }

            // On error the layer is left untouched, even when ClearLayer is true.
            if (error == null && this.Layer != null)
            {
                if (this.ClearLayer)
                {
                    this.Layer.Items.Clear();
                }

                // Items are added in list order after the optional clear.
                foreach (FrameworkElement element in shapeList)
                {
                    this.Layer.Items.Add(element);
                }
            }
        }

        /// <summary>
        /// Gives each element that implements IExtendedData a tooltip built from its extended data;
        /// other elements are skipped.
        /// </summary>
        private void SetToolTip(FrameworkElement element)
        {
            IExtendedData extended = element as IExtendedData;
            if (extended == null)
            {
                return;
            }

            ToolTip t = new ToolTip();
            // Precedence is template, then format string, then style alone; the style is applied
            // in every case.
            if (this.ToolTipTemplate != null)
            {
                t.Content = extended.ExtendedData;
                t.ContentTemplate = this.ToolTipTemplate;
            }
            else if (this.ToolTipFormat != null)
            {
                // The format string is passed to ExtendedDataConverter as its parameter and bound
                // to the extended data's Data property, so the text follows data changes.
                Binding contentBinding = new Binding()
                {
                    Converter = new ExtendedDataConverter(),
                    ConverterParameter = this.ToolTipFormat,
                    Source = extended.ExtendedData,
                    Path = new PropertyPath("Data"),
                };
                t.SetBinding(ContentControl.ContentProperty, contentBinding);
            }
            else if (this.ToolTipStyle != null)
            {
                t.Content = extended.ExtendedData;
            }

            t.Style = this.ToolTipStyle;
            ToolTipService.SetToolTip(element, t);
        }
    }
}
