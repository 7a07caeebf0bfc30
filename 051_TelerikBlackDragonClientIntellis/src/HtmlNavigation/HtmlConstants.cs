/*
 * Holds the literal markers of HTML tag syntax as shared constants: tag openers and closers, the
 * attribute equals sign, and both quote characters.
 */
namespace Telerik.BlackDragon.Client.Intellisense.HtmlNavigation
{
    public static class HtmlConstants
    {
        public const string OpenNodeTag = "<";
        public const string CloseNodeTag = ">";
        public const string CloseFullNodeTag = "/>";
        public const string OpenClosingNodeTag = "</";
        public const string EqualsSign = "=";
        public const char SingleQuoteChar = '\'';
        public const char DoubleQuoteChar = '\"';
    }
}
