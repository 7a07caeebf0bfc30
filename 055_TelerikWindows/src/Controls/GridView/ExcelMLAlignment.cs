/*
 * Holds the optional alignment settings of one ExcelML cell style and turns the set ones into an
 * Alignment XML element. Every property is nullable, with null meaning not set. Each setter raises
 * PropertyChanged only when the value actually changes, and ExcelMLStyle listens to that event to
 * learn that alignment was touched at all. ParseAttributes, called from ExcelMLStyle.ParseStyle,
 * reads the values back through style.Alignment. It writes one namespaced attribute per non-null
 * property and adds the element to the style only when at least one attribute was written.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Xml.Linq;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The definition of an Excel MSXSL style's alignment.
    /// </summary>
    public class ExcelMLAlignment : INotifyPropertyChanged
    {
        /// <summary>
        /// A null in any of these fields means that setting is left out of the output.
        /// </summary>
        private ExcelMLOrientation? orientation;
        private ExcelMLHorizontalAlignment? horizontalAlignment;
        private ExcelMLVerticalAlignment? verticalAlignment;

        private double? indent;
        private double? verticalText;
        private double? rotate;

        private bool? wrapText;

        public ExcelMLOrientation? Orientation
        {
            get
            {
                return this.orientation;
            }

            set
            {
                // Uses nullable comparison, so assigning null over null, or the same value again,
                // raises no event and sends no change notification to the owning style.
                if (this.orientation != value)
                {
                    this.orientation = value;
                    this.OnPropertyChanged("Orientation");
                }
            }
        }

        public double? Rotate
        {
            get
            {
                return this.rotate;
            }

            set
            {
                if (this.rotate != value)
                {
                    this.rotate = value;
                    this.OnPropertyChanged("Rotate");
                }
            }
        }

        public double? Indent
        {
            get
            {
                return this.indent;
            }

            set
            {
                if (this.indent != value)
                {
                    this.indent = value;
                    this.OnPropertyChanged("Indent");
                }
            }
        }

        public double? VerticalText
        {
            get
            {
                return this.verticalText;
            }

            set
            {
                if (this.verticalText != value)
                {
                    this.verticalText = value;
                    this.OnPropertyChanged("VerticalText");
                }
            }
        }

        public bool? WrapText
        {
            get
            {
                return this.wrapText;
            }

            set
            {
                if (this.wrapText != value)
                {
                    this.wrapText = value;
                    this.OnPropertyChanged("WrapText");
                }
            }
        }

        public ExcelMLHorizontalAlignment? HorizontalAlignment
        {
            get
            {
                return this.horizontalAlignment;
            }

            set
            {
                if (this.horizontalAlignment != value)
                {
                    this.horizontalAlignment = value;
                    this.OnPropertyChanged("HorizontalAlignment");
                }
            }
        }

        public ExcelMLVerticalAlignment? VerticalAlignment
        {
            get
            {
                return this.verticalAlignment;
            }

            set
            {
                if (this.verticalAlignment != value)
                {
                    this.verticalAlignment = value;
                    this.OnPropertyChanged("VerticalAlignment");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// ParseAttributes is static and reads from the style's Alignment property, so style must
        /// be the owner whose alignment is being written into styleElement.
        /// </summary>
        internal static void ParseAttributes(XElement styleElement, ExcelMLStyle style, XNamespace ns)
        {
            XElement alignmentElement = new XElement("Alignment");
            if (style.Alignment.Rotate != null)
            {
                // Rotate is passed as the nullable itself; XAttribute formats the boxed double,
                // giving the same text that the .Value overloads below produce.
                alignmentElement.Add(new XAttribute(ns + "Rotate", style.Alignment.Rotate));
            }

            if (style.Alignment.Indent != null)
            {
                alignmentElement.Add(new XAttribute(ns + "Indent", style.Alignment.Indent.Value));
            }

            if (style.Alignment.VerticalText != null)
            {
                alignmentElement.Add(new XAttribute(ns + "VerticalText", style.Alignment.VerticalText.Value));
            }

            if (style.Alignment.Orientation != null)
            {
                alignmentElement.Add(new XAttribute(ns + "Orientation", style.Alignment.Orientation.Value));
            }

            if (style.Alignment.HorizontalAlignment != null)
            {
                // Property names and attribute names differ here: HorizontalAlignment is written
                // as Horizontal, and VerticalAlignment below as Vertical.
                alignmentElement.Add(new XAttribute(ns + "Horizontal", style.Alignment.HorizontalAlignment.Value));
            }

            if (style.Alignment.VerticalAlignment != null)
            {
                alignmentElement.Add(new XAttribute(ns + "Vertical", style.Alignment.VerticalAlignment.Value));
            }

            if (style.Alignment.WrapText != null)
            {
                // WrapText is a bool, so XAttribute writes it in XML form, as true or false.
                alignmentElement.Add(new XAttribute(ns + "WrapText", style.Alignment.WrapText.Value));
            }

            // An alignment whose properties are all null, such as one that was set and then reset
            // to null, adds nothing, so no empty Alignment element appears.
            if (alignmentElement.HasAttributes)
            {
                styleElement.Add(alignmentElement);
            }
        }
    }
}
