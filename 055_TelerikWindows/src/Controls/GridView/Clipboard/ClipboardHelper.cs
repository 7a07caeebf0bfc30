/*
 * Splits clipboard text into rows on the platform newline and splits each row into cells on tabs.
 * The platform is read once in the static constructor and can be replaced through Platform.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls.GridView.Clipboard
{
    internal static class ClipboardHelper
    {
        internal const string MacNewLine = "\r";

        static ClipboardHelper()
        {
            Platform = Environment.OSVersion.Platform;
        }

        internal static string CurrentPlatformNewLine
        {
            get
            {
                string newLine = Environment.NewLine;
                // On macOS, rows are split on a bare carriage return instead of
                // Environment.NewLine.
                if (Platform == System.PlatformID.MacOSX)
                {
                    newLine = MacNewLine;
                }
                
                return newLine;
            }
        }

        internal static PlatformID Platform
        {
            get;
            set;
        }

        internal static List<List<string>> ParseStringToTabSeparatedValues(string text)
        {
            var rowsToken = new string[] { ClipboardHelper.CurrentPlatformNewLine };
            List<List<string>> actualValues = (from token in text.Split(rowsToken, StringSplitOptions.None)
                                               select token.Split('\t').ToList()).ToList();

            // A trailing newline produces an empty last row, which is dropped: "a\tb\r\n" on
            // Windows gives one row of two cells.
            if (actualValues.Count > 1 && actualValues.Last().Count == 1 && actualValues.Last().Last().Length == 0)
            {
                actualValues = actualValues.Take(actualValues.Count - 1).ToList();
            }

            var numberOfTokensInLine = actualValues[0].Count;
            // Returns null when rows differ in cell count, for example "a\tb" followed by "c".
            if (actualValues.All(token => token.Count == numberOfTokensInLine))
            {
                return actualValues;
            }

            return null;
        }
    }
}
