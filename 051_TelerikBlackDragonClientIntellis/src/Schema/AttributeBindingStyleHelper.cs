/*
 * String helpers for attribute names written with binding brackets, such as '[text]', '(tap)',
 * '[(text)]' or '([text])'. GetOpeningStyle reports which prefix is present, GetClosingStyle maps
 * that prefix to its suffix through a fixed table, and TrimBinding strips the bracket characters
 * from both ends.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Intellisense.Schema
{
    public static class AttributeBindingStyleHelper
    {
        public const string Bracket = "[";
        public const string Brace = "(";
        public const string BracketBrace = "[(";
        public const string BraceBracket = "([";
        public const string ClosingBracket = "]";
        public const string ClosingBrace = ")";
        public const string ClosingBracketBrace = ")]";
        public const string ClosingBraceBracket = "])";

        private static readonly IDictionary<string, string> bracesPairs;

        public static string[] OpeningBraces;

        static AttributeBindingStyleHelper()
        {
            bracesPairs = new Dictionary<string, string>();
            OpeningBraces = new string[] { "[", "(" };
            bracesPairs["["] = "]";
            bracesPairs["("] = ")";
            bracesPairs[BracketBrace] = ClosingBracketBrace;
            bracesPairs[BraceBracket] = ClosingBraceBracket;
        }

        /// <summary>
        /// For '([text])', the prefix '([' maps to '])'; a name with no prefix returns an empty
        /// string.
        /// </summary>
        public static string GetClosingStyle(string input)
        {
            var openingStyle = GetOpeningStyle(input);
            if (!string.IsNullOrEmpty(openingStyle))
            {
                return bracesPairs[openingStyle];
            }
            return string.Empty;
        }

        public static string GetOpeningStyle(string input)
        {
            // The two-character prefixes are tested first, because '[(' also starts with '[' and
            // would otherwise be reported as '['.
            if (input.StartsWith(BracketBrace))
            {
                return BracketBrace;
            }
            else if (input.StartsWith(BraceBracket))
            {
                return BraceBracket;
            }
            else if (input.StartsWith(Bracket))
            {
                return Bracket;
            }
            else if (input.StartsWith(Brace))
            {
                return Brace;
            }
            return string.Empty;
        }

        public static string TrimBinding(string input)
        {
            // Only these four characters are removed, and only at the ends: '[(text)]' becomes
            // 'text', and a partly typed '(tap' becomes 'tap'.
            return input.Trim(Bracket[0], Brace[0], ClosingBrace[0], ClosingBracket[0]);
        }
    }
}
