/*
 * Holds the optional number-format string of one ExcelML cell style and writes it as a
 * NumberFormat element with a single Format attribute. Assigning a different value raises
 * PropertyChanged, which marks the number format for output in the owning ExcelMLStyle; a null
 * Format writes nothing.
 */
using System.ComponentModel;
using System.Windows;
using System.Xml.Linq;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The definition of an Excel MSXSL style's number-format.
    /// </summary>
    public class ExcelMLNumberFormat : INotifyPropertyChanged
    {
        private string format;

        public string Format
        {
            get
            {
                return this.format;
            }

            set
            {
                if (this.format != value)
                {
                    this.format = value;
                    this.OnPropertyChanged("Format");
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
            XElement numberFormatElement = new XElement("NumberFormat");
            if (style.NumberFormat.Format != null)
            {
                numberFormatElement.Add(new XAttribute(ns + "Format", style.NumberFormat.Format));
            }

            // With only one possible attribute, this is true exactly when Format is non-null.
            if (numberFormatElement.HasAttributes)
            {
                styleElement.Add(numberFormatElement);
            }
        }
    }
}
