/*
 * Turns KML balloon text into a WPF DataTemplate by building a XAML tree and loading it with
 * XamlReader. The text is parsed as XML, and PrepareElementContent walks its nodes. Tags go to
 * ProcessElementName and text goes to ProcessTextContent, and both call back into
 * PrepareElementContent for nested content. Font color, family, size and weight live on instance
 * stacks shared across that recursion, so inner tags inherit the values of outer ones, and each
 * push is popped when its tag ends. Placeholders written as $[path] become bindings through an
 * XElementConverter resource.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Xml;
    using System.Xml.Linq;

    public class BalloonStyleData
    {
        /// <summary>
        /// These are the fallbacks outside any font tag: a face that KmlReader resolves to null
        /// also becomes Arial, and a size that parses to NaN becomes 12.
        /// </summary>
        private const string DefaultFontFamily = "Arial";
        private const double DefaultFontSize = 12;
        /// <summary>
        /// Every generated element gets the WPF presentation namespace, so XamlReader resolves it
        /// as a WPF control.
        /// </summary>
        private static readonly XNamespace NS = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        /// <summary>
        /// Each stack holds the values of the enclosing tags with the innermost on top; a font tag
        /// pushes color, family and size together, while b pushes only a weight.
        /// </summary>
        private Stack<FontFamily> fontFamilies = new Stack<FontFamily>();
        private Stack<double> fontSizes = new Stack<double>();
        private Stack<FontWeight> fontWeights = new Stack<FontWeight>();
        private Stack<Color> foregrounds = new Stack<Color>();
        private Color background;
        private Color foreground;
        /// <summary>
        /// Built on the first read of Template and kept afterwards; it stays null while Text is
        /// null.
        /// </summary>
        private DataTemplate template;
        /// <summary>
        /// KmlStyleData stores the whole KML text element here as an XML string, tag included.
        /// </summary>
        private string text;

        public Color Background
        {
            get
            {
                return this.background;
            }

            set
            {
                this.background = value;
            }
        }

        public Color Foreground
        {
            get
            {
                return this.foreground;
            }

            set
            {
                this.foreground = value;
            }
        }

        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                this.text = value;
            }
        }

        public DataTemplate Template
        {
            get
            {
                // When Text is null nothing is built, so every read returns null and tries again.
                if (this.template == null)
                {
                    this.PrepareBalloonContent();
                }

                return this.template;
            }
        }

        /// <summary>
        /// Rebuilds KML ExtendedData so that each Data child becomes an element named after its
        /// name attribute, holding copies of its children; for example, &lt;Data
        /// name="pop"&gt;&lt;value&gt;5&lt;/value&gt;&lt;/Data&gt; becomes
        /// &lt;pop&gt;&lt;value&gt;5&lt;/value&gt;&lt;/pop&gt;, the shape that the pop/value path
        /// from ReplaceXPaths addresses. "Data" is matched without a namespace, and a Data element
        /// with no name attribute, or with a name that isn't a valid XML name, makes this throw.
        /// </summary>
        public static XElement TransformExtendedData(XElement extendedData)
        {
            XElement transformedExtendedData = new XElement(extendedData.Name);

            var data = extendedData.Elements("Data").Select(d => d);

            foreach (var element in data)
            {
                XElement dataElement = new XElement(element.Attribute("name").Value);

                foreach (XElement child in element.Elements())
                {
                    // The XElement copy constructor makes a deep copy, so the source tree is not
                    // changed.
                    dataElement.Add(new XElement(child));
                }

                transformedExtendedData.Add(dataElement);
            }

            return transformedExtendedData;
        }

        /// <summary>
        /// Matching of the align value is case-sensitive, and any other value, such as "justify",
        /// is written as Left; without an align attribute the container is not touched.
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
        /// The first pass appends /value to each placeholder whose path has no slash, and the
        /// second wraps every placeholder in a binding whose ConverterParameter is the path. The
        /// split pattern is a capture group, so each binding stays in the result as its own token.
        /// Example: "Pop: $[pop]!" gives "Pop: ", the binding with ConverterParameter=pop/value,
        /// and "!". A placeholder such as $[a/b] keeps a/b unchanged, and a placeholder at the
        /// start or end also yields an empty string, which becomes an empty TextBlock.
        /// </summary>
        private static string[] ReplaceXPaths(string styleString)
        {
            styleString = Regex.Replace(Regex.Replace(styleString, @"\$\[([^\]/]+)\]", "$[$1/value]"), @"\$\[([^\]]+)\]", "{Binding Converter={StaticResource XElementConverter},ConverterParameter=$1}");
            string[] tokens = Regex.Split(styleString, @"(\{Binding\s+Converter\=\{StaticResource\sXElementConverter\},[^\}]+\})");

            return tokens;
        }

        /// <summary>
        /// Skips DTDs, uses no resolver for external resources and drops whitespace-only text, so
        /// PrepareElementContent never sees whitespace nodes. Text that isn't well-formed XML
        /// throws, and both callers rely on that to fall back to plain text.
        /// </summary>
        private static XDocument LoadDocument(TextReader reader)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            settings.IgnoreWhitespace = true;
            using (XmlReader xmlReader = XmlReader.Create(reader, settings))
            {
                return XDocument.Load(xmlReader);
            }
        }

        /// <summary>
        /// Builds a DataTemplate holding an outer StackPanel with the balloon background and the
        /// converter resource, adds the content to that panel, then serializes the tree and hands
        /// it to XamlReader.
        /// </summary>
        private void PrepareBalloonContent()
        {
            if (this.text != null)
            {
                XElement templateElement = new XElement(NS + "DataTemplate");
                // The x:Key must stay XElementConverter, because every binding made by
                // ReplaceXPaths looks the converter up under that key.
                XElement converter = XElement.Parse("<maps:XElementConverter x:Key='XElementConverter' xmlns='http://schemas.microsoft.com/client/2007' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' xmlns:maps='clr-namespace:Telerik.Windows.Controls.Map;assembly=Telerik.Windows.Controls.DataVisualization' />");
                XElement resource = new XElement(NS + "StackPanel.Resources", converter);
                // Color.ToString gives the #AARRGGBB form, which the XAML parser accepts as a
                // brush.
                XElement stackPanel = new XElement(NS + "StackPanel", new XAttribute("Background", this.Background.ToString()), resource);
                templateElement.Add(stackPanel);
                using (StringReader reader = new StringReader(this.text))
                {
                    try
                    {
                        XDocument document = LoadDocument(reader);
                        // For the string that KmlStyleData passes in, this root is the <text>
                        // element itself, so only its children become content.
                        XElement element = document.FirstNode as XElement;
                        this.PrepareElementContent(element, stackPanel);
                    }
                    catch (Exception)
                    {
                        // Text that doesn't parse, or whose first node isn't an element (which
                        // makes PrepareElementContent throw), is shown whole as a single TextBlock
                        // in the balloon's foreground color.
                        XElement textElement = new XElement(NS + "TextBlock", new XAttribute("Foreground", this.Foreground.ToString()), new XAttribute("Text", this.text ?? string.Empty));
                        stackPanel.Add(textElement);
                    }
                }

                using (StringReader reader = new StringReader(templateElement.ToString()))
                {
                    using (XmlTextReader xamlReader = new XmlTextReader(reader))
                    {
                        // The as cast leaves the template null when the loaded root isn't a
                        // DataTemplate; errors from XamlReader.Load reach the caller of Template.
                        this.template = XamlReader.Load(xamlReader) as DataTemplate;
                    }
                }
            }
        }

        /// <summary>
        /// Appends output to container in document order; comments and other node kinds are
        /// skipped, and XmlNodeType.Attribute never occurs, because attributes are not among
        /// Nodes().
        /// </summary>
        private void PrepareElementContent(XElement element, XElement container)
        {
            foreach (XNode node in element.Nodes())
            {
                switch (node.NodeType)
                {
                    // CDATA is reparsed by ProcessTextContent, which is how well-formed markup
                    // inside a KML CDATA section gets formatted.
                    case XmlNodeType.CDATA:
                        XCData cdata = node as XCData;
                        this.ProcessTextContent(cdata.Value, container);
                        break;
                    case XmlNodeType.Element:
                        XElement childElement = node as XElement;
                        this.ProcessElementName(childElement, container);
                        break;
                    case XmlNodeType.Text:
                        XText text = node as XText;
                        this.ProcessTextContent(text.Value, container);
                        break;
                    case XmlNodeType.Attribute:
                        break;
                    case XmlNodeType.Whitespace:
                        break;
                }
            }
        }

        /// <summary>
        /// Only b, font and p change the output, and matching ignores case, so &lt;B&gt; acts like
        /// &lt;b&gt;. Any other tag, such as i or div, is transparent: its children go into the
        /// same container with the current styles.
        /// </summary>
        private void ProcessElementName(XElement element, XElement container)
        {
            switch (element.Name.LocalName.ToLower(CultureInfo.InvariantCulture))
            {
                case "b":
                    this.fontWeights.Push(FontWeights.Bold);
                    this.PrepareElementContent(element, container);
                    // The pop comes after the children, so the bold weight covers only this tag's
                    // content.
                    this.fontWeights.Pop();
                    break;

                case "font":
                    this.ProcessFontProperties(element);
                    this.PrepareElementContent(element, container);
                    // ProcessFontProperties pushed one entry onto each of these three stacks, so
                    // popping all three keeps them aligned with the tag nesting.
                    this.foregrounds.Pop();
                    this.fontFamilies.Pop();
                    this.fontSizes.Pop();
                    break;

                case "p":
                    // A paragraph is a horizontal StackPanel, so its TextBlocks sit side by side.
                    // It is added to the container before its children so that the content keeps
                    // document order.
                    var paragraphContainer = new XElement(NS + "StackPanel", new XAttribute("Orientation", Orientation.Horizontal.ToString()), new XAttribute("Background", this.Background.ToString()));
                    ProcessParagraphProperties(element, paragraphContainer);
                    container.Add(paragraphContainer);
                    this.PrepareElementContent(element, paragraphContainer);
                    break;

                default:
                    this.PrepareElementContent(element, container);
                    break;
            }
        }

        /// <summary>
        /// The color comes from the color attribute with any leading # removed, otherwise from the
        /// enclosing font tag, otherwise from Foreground. When KmlReader.GetColor returns null,
        /// Foreground is used rather than the enclosing color.
        /// </summary>
        private void ProcessFontColor(XElement font)
        {
            Color? fontColor;
            if (font.Attribute("color") != null)
            {
                var value = font.Attribute("color").Value;
                if (!string.IsNullOrEmpty(value) && value.StartsWith("#", StringComparison.Ordinal))
                {
                    value = value.Substring(1);
                }

                fontColor = KmlReader.GetColor(value);
            }
            else if (this.foregrounds.Count > 0)
            {
                fontColor = this.foregrounds.Peek();
            }
            else
            {
                fontColor = this.Foreground;
            }

            if (!fontColor.HasValue)
            {
                fontColor = this.Foreground;
            }

            this.foregrounds.Push(fontColor.Value);
        }

        /// <summary>
        /// The face comes from the face attribute, otherwise from the enclosing family, otherwise
        /// Arial; a null from KmlReader.GetFontFamily also gives Arial.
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
        /// A size that parses is used as it stands, an unparsable one such as "big" gives 10, and a
        /// missing attribute inherits the enclosing size or 12. TryParse uses the current culture,
        /// and "NaN" parses to NaN, which is then replaced by 12.
        /// </summary>
        private void ProcessFontSize(XElement font)
        {
            double fontSize = double.NaN;
            if (font.Attribute("size") != null)
            {
                if (!double.TryParse(font.Attribute("size").Value, out fontSize))
                {
                    fontSize = 10;
                }
            }
            else if (this.fontSizes.Count > 0)
            {
                fontSize = this.fontSizes.Peek();
            }
            else
            {
                fontSize = DefaultFontSize;
            }

            if (double.IsNaN(fontSize))
            {
                fontSize = DefaultFontSize;
            }

            this.fontSizes.Push(fontSize);
        }

        /// <summary>
        /// First tries the text as markup, but only the children of its root are walked, so the
        /// root tag itself has no effect: "&lt;b&gt;Hi&lt;/b&gt;" yields a plain "Hi". Text that
        /// isn't a single well-formed element, such as "&lt;b&gt;a&lt;/b&gt; b", is rendered
        /// literally, split into plain and binding tokens, with the styles on top of the stacks or
        /// the defaults when a stack is empty.
        /// </summary>
        private void ProcessTextContent(string textContent, XElement container)
        {
            using (StringReader reader = new StringReader(textContent))
            {
                try
                {
                    XDocument document = LoadDocument(reader);
                    XElement element = document.FirstNode as XElement;
                    this.PrepareElementContent(element, container);
                }
                catch (Exception)
                {
                    Color fontColor = this.foregrounds.Count > 0 ? this.foregrounds.Peek() : this.Foreground;
                    FontWeight fontWeight = this.fontWeights.Count > 0 ? this.fontWeights.Peek() : FontWeights.Normal;
                    FontFamily fontFamily = this.fontFamilies.Count > 0 ? this.fontFamilies.Peek() : new FontFamily(DefaultFontFamily);
                    double fontSize = this.fontSizes.Count > 0 ? this.fontSizes.Peek() : DefaultFontSize;

                    string[] tokens = ReplaceXPaths(textContent ?? string.Empty);

                    foreach (string token in tokens)
                    {
                        string value = token ?? string.Empty;
                        // A leading { would make the XAML parser read Text as a markup extension,
                        // so each token that starts with { and is not a complete generated binding
                        // gets the {} escape prefix.
                        if (value.StartsWith("{", StringComparison.Ordinal) && !Regex.IsMatch(value, @"^\{Binding\s+Converter\=\{StaticResource\sXElementConverter\},[^\}]+\}$"))
                        {
                            value = "{}" + value;
                        }

                        // FontSize is written with invariant formatting, so a size such as 12.5
                        // keeps its dot whatever the current culture.
                        XElement textElement = new XElement(NS + "TextBlock", new XAttribute("Foreground", fontColor.ToString()), new XAttribute("FontWeight", fontWeight.ToString()), new XAttribute("FontFamily", fontFamily.Source), new XAttribute("FontSize", fontSize.ToString(CultureInfo.InvariantCulture)), new XAttribute("Text", value));
                        container.Add(textElement);
                    }
                }
            }
        }
    }
}
