/*
 * Holds the optional font settings of one ExcelML cell style and writes the set ones as a Font XML
 * element. Null means unset for every property. Each setter raises PropertyChanged only on a real
 * change, which is how ExcelMLStyle learns that the font must be emitted. ParseAttributes reads
 * the values through style.Font and adds the element to the style only when it carries at least
 * one attribute.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Linq;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The definition of an Excel MSXSL style's font.
    /// </summary>
    public class ExcelMLFont : INotifyPropertyChanged
    {
        private string color;
        private string fontName;
        private double? size;
        private bool? bold;
        private bool? isItalic;

        public string Color
        {
            get
            {
                return this.color;
            }

            set
            {
                // Strings compare by value, so assigning an equal string raises no event.
                if (this.color != value)
                {
                    this.color = value;
                    this.OnPropertyChanged("Color");
                }
            }
        }

        public string FontName
        {
            get
            {
                return this.fontName;
            }

            set
            {
                if (this.fontName != value)
                {
                    this.fontName = value;
                    this.OnPropertyChanged("FontName");
                }
            }
        }

        public double? Size
        {
            get
            {
                return this.size;
            }

            set
            {
                if (this.size != value)
                {
                    this.size = value;
                    this.OnPropertyChanged("Size");
                }
            }
        }

        public bool? Bold
        {
            get
            {
                return this.bold;
            }

            set
            {
                if (this.bold != value)
                {
                    this.bold = value;
                    this.OnPropertyChanged("Bold");
                }
            }
        }

        public bool? IsItalic
        {
            get
            {
                return this.isItalic;
            }

            set
            {
                if (this.isItalic != value)
                {
                    this.isItalic = value;
                    this.OnPropertyChanged("IsItalic");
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
            XElement fontElement = new XElement("Font");
            if (style.Font.Color != null)
            {
                fontElement.Add(new XAttribute(ns + "Color", style.Font.Color));
            }

            if (style.Font.FontName != null)
            {
                fontElement.Add(new XAttribute(ns + "FontName", style.Font.FontName));
            }

            if (style.Font.Size != null)
            {
                fontElement.Add(new XAttribute(ns + "Size", style.Font.Size.Value));
            }

            // Bold is written only when true, as the text 1. Bold set to false writes no
            // attribute, the same as null.
            if (style.Font.Bold != null)
            {
                if (style.Font.Bold.Value)
                {
                    fontElement.Add(new XAttribute(ns + "Bold", "1"));
                }
            }

            if (style.Font.IsItalic != null)
            {
                // Italic is written as the upper-cased bool text, so true becomes TRUE and false
                // becomes FALSE. This differs from Bold, which writes nothing for false.
                fontElement.Add(new XAttribute(ns + "Italic", style.Font.IsItalic.ToString().ToUpperInvariant()));
            }

            // A font whose only setting is Bold = false has no attributes, so no Font element is
            // added.
            if (fontElement.HasAttributes)
            {
                styleElement.Add(fontElement);
            }
        }
    }
}
