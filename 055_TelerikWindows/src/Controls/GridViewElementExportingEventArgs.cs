using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView.ExportHelpers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Provides data for the <see cref="RadGridView.ElementExporting"/> event.
    /// </summary>
    public class GridViewElementExportingEventArgs : EventArgs
    {
        private readonly GridViewHtmlVisualExportParameters htmlVisualParameters;
        private object visualParameters;

        /// <summary>
        /// Width is seeded from the column only for header cells. It is applied through
        /// htmlVisualParameters, so for formats other than HTML it is silently dropped.
        /// </summary>
        internal GridViewElementExportingEventArgs(ExportElement element, ExportFormat format, object value, object context)
        {
            this.Element = element;
            this.Format = format;
            this.Value = value;
            this.Context = context;

            // Values are escaped by default; a handler must clear this flag explicitly to emit raw
            // markup.
            this.ShouldEncodeValue = true;

            if (this.Format == ExportFormat.Html)
            {
                // Reading VisualParameters here creates the HTML parameters object up front. The
                // obsolete properties all forward to this instance, so both APIs edit the same
                // values. It stays null for other formats, and those properties then read null and
                // ignore writes.
                this.htmlVisualParameters = this.VisualParameters as GridViewHtmlVisualExportParameters;
            }

            var contextColumn = this.Context as GridViewColumn;
            if (contextColumn != null &&
                this.Element == ExportElement.HeaderCell)
            {
                this.Width = contextColumn.Width.DisplayValue;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the export operation should be canceled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the current element context which is being used to generate the exported content.
        /// The element context is the item or group whose <see cref="GridViewElementExportingEventArgs.Element"/> is being rendered.
        /// </summary>
        public object Context { get; private set; }

        /// <summary>
        /// Gets the element which is being exported.
        /// </summary>
        public ExportElement Element { get; private set; }
        
        /// <summary>
        /// Gets the format in which the content is exported.
        /// </summary>
        public ExportFormat Format { get; private set; }

        /// <summary>
        /// Gets or sets the text alignment of the exporting element.
        /// Note that this property is supported only for <see cref="ExportFormat.Html"/> format.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
             "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).TextAlignment instead")]
        public TextAlignment? TextAlignment
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.TextAlignment;
                }

                return null;
            }
            set
            {
                if (this.htmlVisualParameters != null)
                {
                    this.htmlVisualParameters.TextAlignment = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of the exporting element.
        /// Note that this property is supported only for <see cref="ExportFormat.Html"/> format.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
              "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).VerticalAlignment instead")]
        public VerticalAlignment? VerticalAlignment
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.VerticalAlignment;
                }

                return null;
            }
            set
            {
                if (this.htmlVisualParameters != null)
                {
                    this.htmlVisualParameters.VerticalAlignment = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the background color of the exporting element.
        /// Note that this property is supported only for <see cref="ExportFormat.Html"/> format.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
              "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).Background instead")]
        public Color? Background
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.Background;
                }

                return null;
            }
            set
            {
                if (this.htmlVisualParameters != null)
                {
                    this.htmlVisualParameters.Background = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the foreground color of the exporting element.
        /// Note that this property is supported only for <see cref="ExportFormat.Html"/> format.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
            "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).Foreground instead")]
        public Color? Foreground
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.Foreground;
                }

                return null;
            }
            set
            {
                if (this.htmlVisualParameters != null)
                {
                    this.htmlVisualParameters.Foreground = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the font family of the exporting element.
        /// Note that this property is supported only for <see cref="ExportFormat.Html"/> format.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
            "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).FontFamily instead")]
        public FontFamily FontFamily
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.FontFamily;
                }

                return null;
            }
            set
            {
                if (this.htmlVisualParameters != null)
                {
                    this.htmlVisualParameters.FontFamily = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the font size of the exporting element.
        /// Note that this property is supported only for <see cref="ExportFormat.Html"/> format.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
            "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).FontSize instead")]
        public double? FontSize
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.FontSize;
                }

                return null;
            }
            set
            {
                if (this.htmlVisualParameters != null)
                {
                    this.htmlVisualParameters.FontSize = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the font weight of the exporting element.
        /// Note that this property is supported only for <see cref="ExportFormat.Html"/> format.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
            "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).FontWeight instead")]
        public FontWeight? FontWeight
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.FontWeight;
                }

                return null;
            }
            set
            {
                if (this.htmlVisualParameters != null)
                {
                    this.htmlVisualParameters.FontWeight = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the element's value.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the value should be escaped before exporting.
        /// </summary>
        public bool ShouldEncodeValue { get; set; }

        /// <summary>
        /// Gets or sets the width of the exporting element.
        /// Works with Cell and HeaderCell elements.
        /// Note that this property is supported only for <see cref="ExportFormat.Html"/> format.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
          "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).Width instead")]
        public double? Width
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.Width;
                }

                return null;
            }
            set
            {
                if (this.htmlVisualParameters != null)
                {
                    this.htmlVisualParameters.Width = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the exporting element.
        /// Works with Cell and Row elements.
        /// Note that this property is supported only for <see cref="ExportFormat.Html"/> format.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
           "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).Height instead")]
        public double? Height
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.Height;
                }

                return null;
            }
            set
            {
                if (this.htmlVisualParameters != null)
                {
                    this.htmlVisualParameters.Height = value;
                }
            }
        }

        /// <summary>
        /// Gets a collection of the styles which will be used during the export of the element.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
          "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).Styles instead")]
        public IDictionary<string, string> Styles
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.Styles;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets a collection of the html attributes which will be used during the export of the element.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed with Q1 2014. It is only supported when export format is HTML, " +
          "so please, use (VisualParameters as GridViewHtmlVisualExportParameters).Attributes instead")]
        public IDictionary<string, string> Attributes
        {
            get
            {
                if (this.htmlVisualParameters != null)
                {
                    return this.htmlVisualParameters.Attributes;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets an object that holds configuration parameters for customizing the export visual.
        /// </summary>
        public object VisualParameters
        {
            // Created lazily on first read and cached, so every caller gets the same instance.
            // Formats other than Html and ExcelML leave it null on every call.
            get
            {
                if (this.visualParameters == null)
                {
                    switch (this.Format)
                    {
                        case ExportFormat.Html:
                            {
                                this.visualParameters = new GridViewHtmlVisualExportParameters();
                                break;
                            }
                        case ExportFormat.ExcelML:
                            {
                                this.visualParameters = new GridViewExcelMLVisualExportParameters();
                                break;
                            }
                    }
                }

                return this.visualParameters;
            }
        }
    }
}
