/*
 * Describes an applied buffer change: the old and new text and spans, plus the version the change
 * produced.
 */
using System;

namespace Telerik.BlackDragon.Client.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string newText, string oldText, TextSpan oldSpan, TextSpan newSpan, int newVersionNumber)
        {
            NewText = newText;
            OldText = oldText;
            OldSpan = oldSpan;
            NewSpan = newSpan;
            NewVersionNumber = newVersionNumber;
        }

        public string NewText { get; private set; }

        public string OldText { get; private set; }

        public TextSpan OldSpan { get; private set; }

        public TextSpan NewSpan { get; private set; }
        
        public int NewVersionNumber { get; set; }

        /// <summary>
        /// New length minus old length, so replacing "abc" with "x" gives -2. Both texts must be
        /// non-null, or this throws.
        /// </summary>
        public int Delta
        {
            get
            {
                return NewText.Length - OldText.Length;
            }
        }
    }
}
