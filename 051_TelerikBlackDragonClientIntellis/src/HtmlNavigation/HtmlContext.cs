/*
 * Holds where a caret sits in parsed HTML: the node, the optional attribute, the kind of position,
 * and the text span a completion should replace. Callers cannot change these values after
 * construction.
 */
using HtmlAgilityPack;
using Microsoft.VisualStudio.Text;

namespace Telerik.BlackDragon.Client.Intellisense.HtmlNavigation
{
    public class HtmlContext
    {
        public HtmlNode Node { get; private set; }
        public HtmlAttribute Attribute { get; private set; }
        public HtmlPositionType PositionType { get; private set; }
        public Span Span { get; private set; }

        public HtmlContext(HtmlNode node, HtmlAttribute attribute, HtmlPositionType positionType, Span span)
        {
            Node = node;
            Attribute = attribute;
            PositionType = positionType;
            Span = span;
        }
    }
}
