/*
 * Answers font questions for the editor from fixed name lists: which font names it offers, which
 * use kerning, and whether a font family string is monospaced. Lookups are exact, case-sensitive
 * matches against these sets.
 */
namespace Telerik.Windows.Controls.CodeEditor.Measurement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class FontManager
    {
        private static readonly HashSet<string> FontsWithKerning = new HashSet<string>()
        {
            @"Arial",
            @"Calibri",
            @"Times New Roman"
        };

        private static readonly HashSet<string> MonospacedFonts = new HashSet<string>()
        {
            @"Consolas",
            @"Courier New",
            @"Lucida Console"
        };

        /// <summary>
        /// Returns a new list on every call, so callers may change it freely.
        /// </summary>
        public static IEnumerable<string> GetAvailableFonts()
        {
            var fonts = new List<string>()
            {
                "Consolas",
                @"Arial",
                @"Arial Black",
                @"Calibri",
                @"Comic Sans MS",
                @"Courier New",
                @"Georgia",
                @"Lucida Sans Unicode",
                @"Lucida Console",
                @"Times New Roman",
                @"Trebuchet MS",
                @"Verdana"
            };

            return fonts;
        }

        public static bool HasKerning(string fontName)
        {
            return FontsWithKerning.Contains(fontName);
        }

        public static bool IsMonospaced(string fontFamily)
        {
            if (fontFamily == null)
            {
                return false;
            }

            // A family string such as "Consolas, Courier New" counts as monospaced only if every
            // comma-separated name, once trimmed, is in the set; "Consolas, Arial" returns false.
            string[] splittedFonts = fontFamily.Split(',');

            foreach (string font in splittedFonts)
            {
                if (!MonospacedFonts.Contains(font.Trim()))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
