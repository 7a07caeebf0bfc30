/*
 * Defines a service that maps a character position in a parsed HtmlAgilityPack document to an HTML
 * context, and lists the kinds of place such a position can fall in.
 */
using HtmlAgilityPack;

namespace Telerik.BlackDragon.Client.Intellisense.HtmlNavigation
{
    public interface IHtmlDocumentNavigatorService
    {
        HtmlContext GetHtmlContext(HtmlDocument document, int position);
    }

    public enum HtmlPositionType
    {
        Undefined,
        InRoot,
        InElementName,
        InElementTag,
        InElementClosing,
        InAttributeName,
        BeforeEqualsSign,
        AfterEqualsSign,
        InAttributeValue,
        InContent,
        InComment
    }
}
