/*
 * Holds the optional fill settings of one ExcelML cell style (colour, pattern and pattern colour)
 * and writes the set ones as an Interior XML element. Setters raise PropertyChanged only on a real
 * change, which tells the owning ExcelMLStyle to emit the interior. A null value leaves that
 * setting out.
 */
using System.ComponentModel;
using System.Windows;
using System.Xml.Linq;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The definition of an Excel MSXSL style's interior.
    /// </summary>
    public class ExcelMLInterior : INotifyPropertyChanged
    {
        private string color;
        private ExcelMLPattern? pattern;
        private string patternColor;

        public string Color
        {
            get
            {
                return this.color;
            }

            set
            {
                if (this.color != value)
                {
                    this.color = value;
                    this.OnPropertyChanged("Color");
                }
            }
        }

        public ExcelMLPattern? Pattern
        {
            get
            {
                return this.pattern;
            }

            set
            {
                if (this.pattern != value)
                {
                    this.pattern = value;
                    this.OnPropertyChanged("Pattern");
                }
            }
        }

        public string PatternColor
        {
            get
            {
                return this.patternColor;
            }

            set
            {
                if (this.patternColor != value)
                {
                    this.patternColor = value;
                    this.OnPropertyChanged("PatternColor");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        internal static void ParseAttributes(XElement styleElement, ExcelMLStyle style, XNamespace ns)
        {
            XElement interiorElement = new XElement("Interior");
            // Colour strings are copied exactly as given; nothing here checks their format.
            if (style.Interior.Color != null)
            {
                interiorElement.Add(new XAttribute(ns + "Color", style.Interior.Color));
            }

            if (style.Interior.Pattern != null)
            {
                // Pattern is an enum value, so the attribute text is the name of the enum member.
                interiorElement.Add(new XAttribute(ns + "Pattern", style.Interior.Pattern.Value));
            }

            if (style.Interior.PatternColor != null)
            {
                interiorElement.Add(new XAttribute(ns + "PatternColor", style.Interior.PatternColor));
            }

            // If no setting is non-null, the element is dropped rather than written empty.
            if (interiorElement.HasAttributes)
            {
                styleElement.Add(interiorElement);
            }
        }
    }
}
