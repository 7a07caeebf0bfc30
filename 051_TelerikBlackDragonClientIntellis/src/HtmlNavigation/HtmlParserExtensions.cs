using System.Reflection;
using HtmlAgilityPack;

namespace Telerik.BlackDragon.Client.Intellisense.HtmlNavigation
{
    /// <summary>
    /// Where the parser found nodes and attributes in the source text. Lengths are those of the
    /// text as it was read; the parser's InnerLength and OuterLength give the length of the markup
    /// it would write back, which differs for a self-closed element.
    /// </summary>
    public static class HtmlParserExtensions
    {
        private static readonly FieldInfo OuterLengthField = typeof(HtmlNode).GetField("_outerlength", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo InnerLengthField = typeof(HtmlNode).GetField("_innerlength", BindingFlags.Instance | BindingFlags.NonPublic);

        public static int GetOuterLength(this HtmlNode node)
        {
            return (int)OuterLengthField.GetValue(node);
        }

        public static int GetInnerLength(this HtmlNode node)
        {
            return (int)InnerLengthField.GetValue(node);
        }

        public static int GetInnerStartIndex(this HtmlNode node)
        {
            return node.InnerStartIndex;
        }

        /// <summary>
        /// The closing tag's node, or the node itself when it has no separate closing tag.
        /// </summary>
        public static HtmlNode GetEndNode(this HtmlNode node)
        {
            return node.EndNode;
        }

        public static int GetValueStartIndex(this HtmlAttribute attribute)
        {
            return attribute.ValueStartIndex;
        }

        public static int GetValueLength(this HtmlAttribute attribute)
        {
            return attribute.ValueLength;
        }
    }
}
