/*
 * GetElementValueOrEmpty is built on GetElements, so both follow the same name rule; comparison is
 * case-sensitive and ordinal on LocalName, and the namespace part of each XName is ignored.
 */
namespace Telerik.BlackDragon.Common
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Reads XML by local name, whatever namespace the document declares; what is missing reads as an empty string.
    /// </summary>
    public static class XElementExtensions
    {
        public static IEnumerable<XElement> GetElements(this XElement element, string localName)
        {
            // Elements() yields direct children only, while GetDescendents below searches the
            // whole subtree in document order.
            return element.Elements().Where(e => e.Name.LocalName == localName);
        }

        public static IEnumerable<XElement> GetDescendents(this XElement element, string localName)
        {
            return element.Descendants().Where(e => e.Name.LocalName == localName);
        }

        public static string GetAttributeValueOrEmpty(this XElement element, string localName)
        {
            // If attributes in different namespaces share the local name, the first one in
            // document order is used.
            var attribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == localName);
            return attribute != null ? attribute.Value : string.Empty;
        }

        public static string GetElementValueOrEmpty(this XElement element, string localName)
        {
            var child = element.GetElements(localName).FirstOrDefault();
            // XElement.Value joins the text of all nested descendants, so a child with inner
            // elements gives their combined text.
            return child != null ? child.Value : string.Empty;
        }
    }
}
