/*
 * Describes a pending buffer change that handlers can cancel through the inherited Cancel flag;
 * Span is the span being replaced.
 */
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Text
{
    public class TextChangingEventArgs : CancelEventArgs
    {
        public TextChangingEventArgs(string newText, string oldText, TextSpan oldSpan, int versionNumber)
        {
            NewText = newText;
            OldText = oldText;
            Span = oldSpan;
            VersionNumber = versionNumber;
        }

        public string NewText { get; private set; }

        public string OldText { get; private set; }

        public TextSpan Span { get; private set; }

        public int VersionNumber { get; set; }

        /// <summary>
        /// Same length difference as on TextChangedEventArgs: inserting "ab" over an empty old text
        /// gives 2.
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
