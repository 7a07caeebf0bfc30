/*
 * Maps a caret offset in a parsed HtmlAgilityPack document to an HtmlContext. GetHtmlContext first
 * descends the node tree to the innermost node whose outer range strictly contains the offset,
 * then classifies that node. Document, comment and text nodes are handled directly. Elements are
 * split into name, content, closing tag, bare tag or attribute positions, and an attribute
 * position is refined again into name or value. All offsets are stream positions in the text the
 * document was loaded from, and the service keeps no state between calls.
 */
using HtmlAgilityPack;
using Microsoft.VisualStudio.Text;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Intellisense.Schema;

namespace Telerik.BlackDragon.Client.Intellisense.HtmlNavigation
{
    [Export(typeof(IHtmlDocumentNavigatorService))]
    public class HtmlDocumentNavigatorService : IHtmlDocumentNavigatorService
    {
        #region Public methods

        public HtmlContext GetHtmlContext(HtmlDocument document, int position)
        {
            var node = this.GetNodeAtPosition(document, position);
            return this.GetContext(node, position);
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Non-element nodes get an empty span at the caret, so a completion inserts at that point
        /// rather than replacing text.
        /// </summary>
        private HtmlContext GetContext(HtmlNode node, int position)
        {
            HtmlAttribute attribute = null;
            var start = position;
            var end = position;

            var positionType = HtmlPositionType.Undefined;
            switch (node.NodeType)
            {
                case HtmlNodeType.Document:
                    positionType = HtmlPositionType.InRoot;
                    break;

                case HtmlNodeType.Comment:
                    positionType = HtmlPositionType.InComment;
                    break;

                case HtmlNodeType.Text:
                    positionType = HtmlPositionType.InContent;
                    // A text node has no element name of its own, so its parent is reported;
                    // callers look up the valid children by this node's name.
                    node = node.ParentNode;
                    break;

                default:
                    // Every other node type, in practice elements, needs the finer split done in
                    // GetContextInElement.
                    return this.GetContextInElement(node, position);
            }

            return new HtmlContext(node, attribute, positionType, Span.FromBounds(start, end));
        }

        /// <summary>
        /// The ranges are tested in order and the first match wins: tag name, inner content,
        /// closing tag, a tag without attributes, then attributes.
        /// </summary>
        private HtmlContext GetContextInElement(HtmlNode node, int position)
        {
            HtmlAttribute attribute = null;
            var start = position;
            var end = position;

            HtmlPositionType positionType = HtmlPositionType.Undefined;
            // The name region runs from the '<' through the caret just after the last letter. For
            // example, '<Label' at stream position 10 gives 10 + 1 + 5 = 16, so offsets up to 16
            // count as the name.
            if (position <= node.StreamPosition + "<".Length + node.OriginalName.Length)
            {
                positionType = HtmlPositionType.InElementName;
                start = node.StreamPosition;
                // In the example the span is [10, 16), which covers '<Label' including the '<' and
                // matches the '<'-prefixed insertion text of element completions.
                end = node.StreamPosition + node.OriginalName.Length + 1;
            }
            else if (position >= node.GetInnerStartIndex() && position <= node.GetInnerStartIndex() + node.GetInnerLength())
            {
                positionType = HtmlPositionType.InContent;
            }
            else if (this.IsInNodeClosing(position, node))
            {
                positionType = HtmlPositionType.InElementClosing;
            }
            else if (!node.HasAttributes)
            {
                // Any remaining offset inside a start tag with no attributes is a plain tag
                // position, and the completion source answers it with every attribute of the
                // element.
                positionType = HtmlPositionType.InElementTag;
            }
            else
            {
                attribute = this.GetAttributeAtPosition(node, position);
                if (attribute != null)
                {
                    return this.GetContextInAttribute(node, attribute, position);
                }
                else
                {
                    // An offset between attributes, such as whitespace after one of them, falls
                    // back to a plain tag position.
                    positionType = HtmlPositionType.InElementTag;
                }
            }

            return new HtmlContext(node, attribute, positionType, Span.FromBounds(start, end));
        }

        /// <summary>
        /// Offsets that match neither range stay Undefined with an empty span, for example the gap
        /// between '=' and the value. The completion source offers nothing for Undefined.
        /// </summary>
        private HtmlContext GetContextInAttribute(HtmlNode node, HtmlAttribute attribute, int position)
        {
            var start = position;
            var end = position;

            var positionType = HtmlPositionType.Undefined;
            // The test uses the full name length including any binding brackets, so '[(text)]' at
            // offset 20 covers offsets 21 to 28.
            if (position > attribute.StreamPosition && position <= attribute.StreamPosition + attribute.Name.Length)
            {
                positionType = HtmlPositionType.InAttributeName;
                var openingStyle = AttributeBindingStyleHelper.GetOpeningStyle(attribute.OriginalName);
                var trimmedAttributeName = AttributeBindingStyleHelper.TrimBinding(attribute.OriginalName);
                // The replaced span excludes the binding brackets. For '[(text)]' at 20, the
                // opening style '[(' gives start 22 and the trimmed name 'text' gives end 26.
                start = attribute.StreamPosition + openingStyle.Length;
                end = start + trimmedAttributeName.Length;
            }
            else if (position >= attribute.GetValueStartIndex() && position <= attribute.GetValueStartIndex() + attribute.GetValueLength())
            {
                positionType = HtmlPositionType.InAttributeValue;
                // The span covers the whole current value, so choosing an item replaces all of it.
                start = attribute.GetValueStartIndex();
                end = attribute.GetValueStartIndex() + attribute.GetValueLength();
            }

            return new HtmlContext(node, attribute, positionType, Span.FromBounds(start, end));
        }

        /// <summary>
        /// For a self-closing element, the last two characters '/&gt;' form the closing region.
        /// When the element has a separate end node, the region runs from that end node's start to
        /// the element's outer end. Both bounds are exclusive: '&lt;Label/&gt;' at 10 with outer
        /// length 8 gives end 18 and start 16, so only offset 17 qualifies. An element that is not
        /// closed never matches.
        /// </summary>
        private bool IsInNodeClosing(int position, HtmlNode node)
        {
            if (node.Closed)
            {
                int end = node.StreamPosition + node.GetOuterLength();
                int start = end - "/>".Length;
                if (node.GetEndNode() != node)
                {
                    start = node.GetEndNode().StreamPosition;
                    end = node.StreamPosition + node.GetOuterLength();
                }

                if (position > start && position < end)
                {
                    return true;
                }
            }

            return false;
        }

        private HtmlNode GetNodeAtPosition(HtmlDocument document, int position)
        {
            var rootNode = document.DocumentNode;
            // If the HTML is empty or the position is on the boundary of the content we don't need to parse it
            if (position == 0 || position == rootNode.GetOuterLength())
            {
                return rootNode;
            }

            return this.GetNodeAtPositionCore(rootNode, position);
        }

        private HtmlAttribute GetAttributeAtPosition(HtmlNode node, int position)
        {
            if (node == null)
            {
                return null;
            }

            var attributes = node.Attributes;
            return this.GetAttributeAtPositionCore(attributes, position);
        }

        /// <summary>
        /// Returns the first attribute whose range contains the offset. The range starts just after
        /// the attribute's start and runs through the end of its value, inclusive. A value end of 0
        /// or less counts as no value, and the end of the name is used instead: a bare 'visible' at
        /// 30 matches offsets 31 to 37.
        /// </summary>
        private HtmlAttribute GetAttributeAtPositionCore(IEnumerable<HtmlAttribute> attributes, int position)
        {
            foreach (var currentAttribute in attributes)
            {
                if (currentAttribute.StreamPosition < position)
                {
                    var attributeEnd = currentAttribute.GetValueStartIndex() + currentAttribute.GetValueLength();
                    var hasValue = attributeEnd > 0;
                    var end = hasValue ? attributeEnd : (currentAttribute.StreamPosition + currentAttribute.OriginalName.Length);
                    if (end >= position)
                    {
                        return currentAttribute;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first descent that enters the first child containing the offset and returns the
        /// deepest match. It returns null only when the starting node itself does not contain the
        /// offset.
        /// </summary>
        private HtmlNode GetNodeAtPositionCore(HtmlNode node, int position)
        {
            if (IsPositionInsideNode(node, position))
            {
                foreach (var currentNode in node.ChildNodes)
                {
                    if (IsPositionInsideNode(currentNode, position))
                    {
                        return this.GetNodeAtPositionCore(currentNode, position);
                    }
                }

                return node;
            }

            return null;
        }

        /// <summary>
        /// Both ends are strict, so a caret exactly at a node's first character or at its outer end
        /// lies outside that node.
        /// </summary>
        private static bool IsPositionInsideNode(HtmlNode node, int position)
        {
            var isStartInside = node.StreamPosition < position;
            var isEndInside = node.StreamPosition + node.GetOuterLength() > position;
            return isStartInside && isEndInside;
        }

        #endregion Private methods
    }
}
