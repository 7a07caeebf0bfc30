/*
 * Turns a KML balloon's HTML-like text into a WPF DataTemplate built as XAML. The text is parsed
 * as XML and walked recursively: b and font tags push formatting onto stacks, p tags add
 * horizontal StackPanels, and text becomes TextBlocks. $[name] placeholders become bindings
 * through XElementConverter, so the template shows values read from the bound element. Setting
 * Background, Foreground or Text rebuilds the template at once, and the Template getter builds it
 * lazily when none exists. If the text cannot be parsed or walked, a single TextBlock holding the
 * raw text is added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace Telerik.Windows.Controls.Map
{
    public class BalloonStyle
    {
        private const string DefaultFontFamily = "Arial";
        private const double DefaultFontSize = 12;
        
        /// <summary>
        /// Each b or font element pushes one entry and pops it after its children, so the top of a
        /// stack is the innermost setting. Text reads the tops, or falls back to defaults when a
        /// stack is empty.
        /// </summary>
        Stack<Color> foregrounds = new Stack<Color>();
        Stack<FontWeight> fontWeights = new Stack<FontWeight>();
        Stack<FontFamily> fontFamilies = new Stack<FontFamily>();
        Stack<double> fontSizes = new Stack<double>(); 

        static readonly XNamespace NS = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        Color background;

        public Color Background
        {
            get { return background; }
            set
            {
                background = value;
                // Each setter rebuilds the whole template, but the rebuild returns at once while
                // Text is null.
                PrepareBalloonContent();
            }
        }

        Color foreground;

        public Color Foreground
        {
            get { return foreground; }
            set
            {
                foreground = value;
                PrepareBalloonContent();
            }
        }

        string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                PrepareBalloonContent();
            }
        }

        DataTemplate template;

        public DataTemplate Template
        {
            get
            {
                // If Text is still null, nothing is built and null is returned.
                if (template == null)
                {
                    PrepareBalloonContent();
                }
                return template;
            }
        }

        /// <summary>
        /// Reshapes KML ExtendedData so that &lt;Data
        /// name='pop'&gt;&lt;value&gt;5&lt;/value&gt;&lt;/Data&gt; becomes
        /// &lt;pop&gt;&lt;value&gt;5&lt;/value&gt;&lt;/pop&gt;, which the binding path 'pop/value'
        /// can reach. Only Data children in no namespace are taken, and a Data element without a
        /// name attribute throws.
        /// </summary>
        public static XElement TransformExtendedData(XElement extendedData)
        {
           XElement element = new XElement(extendedData.Name);

           foreach (XElement data in from d in extendedData.Elements("Data")
                                     select d)
           {
              XElement root = new XElement(data.Attribute("name").Value);
              foreach (XElement value in data.Elements())
              {
                 root.Add(new XElement(value));
              }
              element.Add(root);
           }

           return element;
        }

        /// <summary>
        /// DTDs are prohibited and no resolver is set, so DTD declarations raise an XmlException
        /// instead of being processed. Whitespace-only text is dropped and never becomes an empty
        /// TextBlock. Parse errors propagate to the callers' catch blocks.
        /// </summary>
        private static XDocument LoadDocument(TextReader reader)
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                IgnoreWhitespace = true
            };

            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                return XDocument.Load(xmlReader);
            }
        }

        /// <summary>
        /// Values other than exactly left, center or right, including upper-case ones, fall to
        /// Left.
        /// </summary>
        private static void ProcessParagraphProperties(XElement paragraph, XElement container)
        {
            if (paragraph.Attribute("align") != null)
            {
                HorizontalAlignment alignment = HorizontalAlignment.Left;
                switch (paragraph.Attribute("align").Value)
                {
                    case "left":
                        alignment = HorizontalAlignment.Left;
                        break;
                    case "center":
                        alignment = HorizontalAlignment.Center;
                        break;
                    case "right":
                        alignment = HorizontalAlignment.Right;
                        break;
                }
                container.SetAttributeValue("HorizontalAlignment", alignment.ToString());
            }
        }

        /// <summary>
        /// Example: 'Pop: $[pop]!' first becomes 'Pop: $[pop/value]!' because placeholders without
        /// a slash get /value appended. It then becomes 'Pop: {Binding Converter={StaticResource
        /// XElementConverter},ConverterParameter=pop/value}!'. The capturing split returns three
        /// parts: 'Pop: ', the binding and '!'.
        /// </summary>
        private static string[] ReplaceXPaths(string styleString)
        {
            styleString = Regex.Replace(styleString, @"\$\[([^\]/]+)\]", "$[$1/value]");
            styleString = Regex.Replace(styleString, @"\$\[([^\]]+)\]", @"{Binding Converter={StaticResource XElementConverter},ConverterParameter=$1}");

            string[] parts = Regex.Split(styleString, @"(\{Binding\s+Converter\=\{StaticResource\sXElementConverter\},[^\}]+\})");

            return parts;
        }

        /// <summary>
        /// Builds a DataTemplate root holding one StackPanel with the background colour and an
        /// XElementConverter resource. The generated bindings reach that resource by its key.
        /// Content is appended to this panel, then the XAML is loaded into template.
        /// </summary>
        private void PrepareBalloonContent()
        {
            if (text == null)
            {
                return;
            }

            XElement morpheus = new XElement(NS + "DataTemplate");
            // The clr-namespace mapping tells XamlReader which namespace and assembly hold the
            // converter.
            XElement converter = XElement.Parse(@"<maps:XElementConverter x:Key='XElementConverter' xmlns='http://schemas.microsoft.com/client/2007' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:maps='clr-namespace:Telerik.Windows.Controls.Map;assembly=Telerik.Windows.Controls.DataVisualization' />");
            XElement resources = new XElement(NS + "StackPanel.Resources", converter);
            XElement stackPanel = new XElement(
                NS + "StackPanel",
                new XAttribute("Background", Background.ToString()),
                resources);
            morpheus.Add(stackPanel);

            using (StringReader descriptonReader = new StringReader(text))
            {
                try
                {

                    // Text is the whole serialized <text> element, so the walk starts at its
                    // children. If the first node is not an element, rootElement is null, the walk
                    // throws and the catch below takes over.
                    XDocument document = LoadDocument(descriptonReader);
                    XElement rootElement = document.FirstNode as XElement;
                    PrepareElementContent(rootElement, stackPanel);
                }
                catch
                {
                    // A leading '{' gets the '{}' escape, so XAML does not read the raw text as a
                    // markup extension.
                    XElement textContainer = new XElement(
                        NS + "TextBlock",
                        new XAttribute("Foreground", Foreground.ToString()),
                        new XAttribute("Text", text.StartsWith("{", StringComparison.Ordinal) ? "{}" + text : text));
                    stackPanel.Add(textContainer);
                }
            }

            using (StringReader reader = new StringReader(morpheus.ToString()))
            using (XmlTextReader xmlReader = new XmlTextReader(reader))
            {
                // Errors in the generated XAML would throw here, outside the try. The as-cast
                // leaves template null if the result is not a DataTemplate.
                this.template = XamlReader.Load(xmlReader) as DataTemplate;
            }
        }

        /// <summary>
        /// Elements go to ProcessElementName. Text and CDATA go to ProcessTextContent, which tries
        /// them as markup again. Comments and other node types are skipped.
        /// </summary>
        private void PrepareElementContent(XElement element, XElement container)
        {
            foreach (XNode child in element.Nodes())
            {
                switch (child.NodeType)
                {
                    case XmlNodeType.CDATA:
                        {
                            XCData cdata = child as XCData;
                            ProcessTextContent(cdata.Value, container);
                        }
                        break;
                    case XmlNodeType.Element:
                        ProcessElementName(child as XElement, container);
                        break;
                    case XmlNodeType.Text:
                        {
                            XText text = child as XText;
                            ProcessTextContent(text.Value, container);
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Tag names match case-insensitively. Unknown tags such as i or div are transparent: their
        /// children render into the same container with the current formatting.
        /// </summary>
        private void ProcessElementName(XElement element, XElement container)
        {
            switch (element.Name.LocalName.ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                case "b":
                    this.fontWeights.Push(FontWeights.Bold);
                    this.PrepareElementContent(element, container);
                    this.fontWeights.Pop();
                    break;
                case "font":
                    // ProcessFontProperties pushes exactly one entry onto each of the three font
                    // stacks, which these three pops undo. A font tag without some attribute
                    // re-pushes the inherited value for it.
                    this.ProcessFontProperties(element);
                    this.PrepareElementContent(element, container);
                    this.foregrounds.Pop();
                    this.fontFamilies.Pop();
                    this.fontSizes.Pop();
                    break;
                case "p":
                    // Each paragraph becomes a horizontal StackPanel inside the current container,
                    // so its TextBlocks sit side by side. Paragraphs do not touch the formatting
                    // stacks.
                    XElement p = new XElement(
                        NS + "StackPanel",
                        new XAttribute("Orientation", Orientation.Horizontal.ToString()),
                        new XAttribute("Background", this.Background.ToString()));
                    ProcessParagraphProperties(element, p);
                    container.Add(p);
                    PrepareElementContent(element, p);
                    break;
                default:
                    PrepareElementContent(element, container);
                    break;
            }
        }

        /// <summary>
        /// The colour comes from the color attribute (with a leading '#' removed), else the
        /// enclosing font colour, else Foreground. A null from KmlReader.GetColor falls back to
        /// Foreground, not to the enclosing colour.
        /// </summary>
        private void ProcessFontColor(XElement font)
        {
            Color? color;
            if (font.Attribute("color") != null)
            {
                string c = font.Attribute("color").Value;
                if (!string.IsNullOrEmpty(c) && c.StartsWith("#", StringComparison.Ordinal))
                {
                    c = c.Substring(1);
                }
                color = KmlReader.GetColor(c);
            }
            else if (this.foregrounds.Count > 0)
            {
                color = this.foregrounds.Peek();
            }
            else
            {
                color = this.Foreground;
            }

            if (!color.HasValue)
            {
                color = this.Foreground;
            }

            this.foregrounds.Push(color.Value);
        }

        /// <summary>
        /// A face attribute goes through KmlReader.GetFontFamily. Without one, the enclosing face
        /// or the default family is used, and a null result becomes the default family.
        /// </summary>
        private void ProcessFontFace(XElement font)
        {
            FontFamily fontFamily;
            if (font.Attribute("face") != null)
            {
                fontFamily = KmlReader.GetFontFamily(font.Attribute("face").Value);
            }
            else if (this.fontFamilies.Count > 0)
            {
                fontFamily = this.fontFamilies.Peek();
            }
            else
            {
                fontFamily = new FontFamily(DefaultFontFamily);
            }

            if (fontFamily == null)
            {
                fontFamily = new FontFamily(DefaultFontFamily);
            }

            this.fontFamilies.Push(fontFamily);
        }

        private void ProcessFontProperties(XElement font)
        {
            this.ProcessFontColor(font);
            this.ProcessFontFace(font);  
            this.ProcessFontSize(font);
        }

        /// <summary>
        /// Unparsable size text becomes 10, not DefaultFontSize. A missing attribute uses the
        /// enclosing size or 12, and a parsed NaN also becomes 12.
        /// </summary>
        private void ProcessFontSize(XElement font)
        {
            double size = double.NaN;
            if (font.Attribute("size") != null)
            {
                if (!double.TryParse(font.Attribute("size").Value, out size))
                {
                    size = 10;
                }
            }
            else if (this.fontSizes.Count > 0)
            {
                size = this.fontSizes.Peek();
            }
            else
            {
                size = DefaultFontSize;
            }

            if (double.IsNaN(size))
            {
                size = DefaultFontSize;
            }
            this.fontSizes.Push(size);
        }

        /// <summary>
        /// Content is first tried as markup, so a CDATA holding '&lt;b&gt;x&lt;/b&gt;' renders
        /// bold. Plain text, or markup with text outside a single root element, fails to parse and
        /// is shown literally, tags included. It then becomes one TextBlock per part of the
        /// placeholder split.
        /// </summary>
        private void ProcessTextContent(string textContent, XElement container)
        {
            using (StringReader reader = new StringReader(textContent))
            {
                try
                {
                    XDocument document = LoadDocument(reader);
                    XElement rootElement = document.FirstNode as XElement;
                    this.PrepareElementContent(rootElement, container);
                }
                catch
                {
                    Color color = this.foregrounds.Count > 0 ? this.foregrounds.Peek() : this.Foreground;
                    FontWeight weight = this.fontWeights.Count > 0 ? this.fontWeights.Peek() : FontWeights.Normal;
                    FontFamily fontFamily = this.fontFamilies.Count > 0 ? this.fontFamilies.Peek() : new FontFamily(DefaultFontFamily);
                    double size = this.fontSizes.Count > 0 ? this.fontSizes.Peek() : DefaultFontSize;
                    
                    string[] splittedContent = ReplaceXPaths(textContent ?? string.Empty);

                    foreach (string part in splittedContent)
                    {
                        string value = part ?? string.Empty;
                        // Bindings from ReplaceXPaths must keep their leading brace to work, so
                        // only other parts are escaped.
                        if (value.StartsWith("{", StringComparison.Ordinal) &&
                            !value.StartsWith("{Binding Converter={StaticResource XElementConverter},", StringComparison.Ordinal))
                        {
                            // "{}" keeps literal text starting with a brace from being read as a markup extension.
                            value = "{}" + value;
                        }
                        // FontSize is written with the invariant culture, so 10.5 is never written
                        // as 10,5.
                        XElement text = new XElement(
                            NS + "TextBlock",
                            new XAttribute("Foreground", color.ToString()),
                            new XAttribute("FontWeight", weight.ToString()),
                            new XAttribute("FontFamily", fontFamily.Source),
                            new XAttribute("FontSize", size.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XAttribute("Text", value));
                        container.Add(text);
                    }
                }
            }
        }
    }
}
