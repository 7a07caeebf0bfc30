/*
 * Describes one named ExcelML cell style and builds its Style XML element. Its four parts
 * (alignment, font, interior and number format) are created lazily on first access. The style
 * subscribes to each part's PropertyChanged, and any change sets that part's flag. ParseStyle
 * writes the ID attribute, asks each flagged part to append its child element, and returns null
 * when no part added one.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Xml.Linq;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The definition of an Excel MSXSL style.
    /// </summary>
    public class ExcelMLStyle
    {
        private ExcelMLAlignment alignment;
        private ExcelMLFont font;
        private ExcelMLInterior interior;
        private ExcelMLNumberFormat numberFormat;

        /// <summary>
        /// A flag is set once its part raises PropertyChanged and is never cleared here. A part
        /// that was only read, never changed, stays unflagged and is skipped.
        /// </summary>
        private bool shouldParseAlignment = false;
        private bool shouldParseFont = false;
        private bool shouldParseInterior = false;
        private bool shouldParseNumberFormat = false;

        public ExcelMLStyle(string styleId)
        {
            this.StyleId = styleId;
        }

        public string StyleId { get; private set; }

        public ExcelMLAlignment Alignment
        {
            get
            {
                // Creating the part on first read means these getters never return null, and the
                // subscription happens exactly once, together with creation.
                if (this.alignment == null)
                {
                    this.alignment = new ExcelMLAlignment();
                    this.alignment.PropertyChanged += this.OnNestedPropertyChanged;
                }

                return this.alignment;
            }
        }

        public ExcelMLFont Font
        {
            get
            {
                if (this.font == null)
                {
                    this.font = new ExcelMLFont();
                    this.font.PropertyChanged += this.OnNestedPropertyChanged;
                }

                return this.font;
            }
        }

        public ExcelMLInterior Interior
        {
            get
            {
                if (this.interior == null)
                {
                    this.interior = new ExcelMLInterior();
                    this.interior.PropertyChanged += this.OnNestedPropertyChanged;
                }

                return this.interior;
            }
        }

        public ExcelMLNumberFormat NumberFormat
        {
            get
            {
                if (this.numberFormat == null)
                {
                    this.numberFormat = new ExcelMLNumberFormat();
                    this.numberFormat.PropertyChanged += this.OnNestedPropertyChanged;
                }

                return this.numberFormat;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Clever trick.")]
        protected virtual void OnNestedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ExcelMLAlignment)
            {
                this.shouldParseAlignment = true;
            }

            if (sender is ExcelMLFont)
            {
                this.shouldParseFont = true;
            }

            if (sender is ExcelMLInterior)
            {
                this.shouldParseInterior = true;
            }

            if (sender is ExcelMLNumberFormat)
            {
                this.shouldParseNumberFormat = true;
            }
        }

        /// <summary>
        /// Returns null when no flag is set or every flagged part wrote no attributes. For example,
        /// a style whose only change is Font.Bold = false has its font flagged but gets no Font
        /// element, so ParseStyle returns null.
        /// </summary>
        internal static XElement ParseStyle(ExcelMLStyle style)
        {
            XNamespace ns = XNamespace.Get("urn:schemas-microsoft-com:office:spreadsheet");
            // Declaring the ss prefix on each Style element makes its namespaced attributes
            // serialize with that prefix.
            XElement styleElement = new XElement("Style",
                          new XAttribute(XNamespace.Xmlns + "ss",
                                         ns));
            // The ID is an attribute, not a child element, so it does not count toward HasElements
            // below.
            styleElement.Add(new XAttribute(ns + "ID", style.StyleId));

            if (style.shouldParseAlignment)
            {
                ExcelMLAlignment.ParseAttributes(styleElement, style, ns);
            }

            if (style.shouldParseFont)
            {
                ExcelMLFont.ParseAttributes(styleElement, style, ns);
            }

            if (style.shouldParseInterior)
            {
                ExcelMLInterior.ParseAttributes(styleElement, style, ns);
            }

            if (style.shouldParseNumberFormat)
            {
                ExcelMLNumberFormat.ParseAttributes(styleElement, style, ns);
            }

            if (!styleElement.HasElements)
            {
                return null;
            }

            return styleElement;
        }
    }
}
