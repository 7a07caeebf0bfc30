/*
 * A span of text with an optional brush; RadTextBlock joins runs in order and colours each run's
 * character range with its Foreground.
 */
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI.TextRendering
{
    public class RadRun
    {
        string text = string.Empty;

        [System.Windows.Localizability(System.Windows.LocalizationCategory.Text)]
        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                if (this.text != value)
                {
                    // A null value is stored as an empty string, so Text never returns null and
                    // callers can read its Length.
                    this.text = value ?? string.Empty;
                }
            }
        }

        public Brush Foreground { get; set; }
    }
}
