/*
 * A TextBlock that splits its Text into Run inlines and styles every case-insensitive occurrence
 * of Match with MatchStyle. Any change to Text, Match or RecognizesAccessKey rebuilds the inlines
 * from scratch. When access keys are recognized, the character after an underscore is underlined
 * and registered with AccessKeyManager. Underscores are also skipped while searching, so a match
 * can span the marker. currentAccessKeyText tracks the registered key so it can be unregistered
 * before the next rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    public class MatchHighlightingTextBlock : TextBlock
    {
        /// <summary>
        /// Marker placed before the access key character, as in "_Open".
        /// </summary>
        public const char AccessKeyChar = '_';

        public static readonly DependencyProperty MatchProperty;

        public string Match
        {
            get { return (string)this.GetValue(MatchProperty); }
            set { this.SetValue(MatchProperty, value); }
        }

        public static readonly DependencyProperty MatchStyleProperty;

        public Style MatchStyle
        {
            get { return (Style)this.GetValue(MatchStyleProperty); }
            set { this.SetValue(MatchStyleProperty, value); }
        }

        public static readonly DependencyProperty RecognizesAccessKeyProperty;

        public bool RecognizesAccessKey
        {
            get { return (bool)this.GetValue(RecognizesAccessKeyProperty); }
            set { this.SetValue(RecognizesAccessKeyProperty, value); }
        }

        static MatchHighlightingTextBlock()
        {
            // match changes need to trigger a layout measurement pass and redraw
            // otherwise the control won't show the new highlight texts
            MatchProperty = DependencyProperty.Register("Match", typeof(string), typeof(MatchHighlightingTextBlock),
               new FrameworkPropertyMetadata(string.Empty,
                                             FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                                             OnMatchPropertyChanged));

            // this also needs to trigger a layout and re-render
            MatchStyleProperty = DependencyProperty.Register("MatchStyle", typeof(Style), typeof(MatchHighlightingTextBlock),
               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

            // these two need to trigger a layout measurement pass and redraw
            // since an access key underline could change the size of the text
            RecognizesAccessKeyProperty = ContentPresenter.RecognizesAccessKeyProperty.AddOwner(typeof(MatchHighlightingTextBlock),
                new FrameworkPropertyMetadata(false,
                                              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
                                              OnRecognizesAccessKeyPropertyChanged));

            // Adding this type as an owner with a callback lets the control react when the
            // inherited Text property changes.
            TextProperty.AddOwner(typeof(MatchHighlightingTextBlock),
                                  new FrameworkPropertyMetadata(OnTextPropertyChanged));
        }

        private static void OnMatchPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MatchHighlightingTextBlock)d).OnMatchChanged();
        }

        private static void OnRecognizesAccessKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MatchHighlightingTextBlock)d).OnRecognizesAccessKeyChanged();
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MatchHighlightingTextBlock)d).OnTextChanged();
        }

        protected virtual void OnMatchChanged()
        {
            this.RebuildInlines();
        }

        private void OnTextChanged()
        {
            // The old key is unregistered before the rebuild, so the rebuild can register the
            // current key again.
            this.UnregisterAccessKeyIfNecessary();
            this.RebuildInlines();
        }

        private void OnRecognizesAccessKeyChanged()
        {
            // Unregisters for the same reason as OnTextChanged; if access keys are now off, the
            // rebuild registers nothing.
            this.UnregisterAccessKeyIfNecessary();
            this.RebuildInlines();
        }

        private string currentAccessKeyText;

        private void RegisterAccessKeyIfNecessary(string accessKeyText)
        {
            // Avoids registering the same key twice for this element.
            if (!string.Equals(accessKeyText, this.currentAccessKeyText))
            {
                AccessKeyManager.Register(accessKeyText, this);
                this.currentAccessKeyText = accessKeyText;
            }
        }

        private void UnregisterAccessKeyIfNecessary()
        {
            if (!string.IsNullOrEmpty(this.currentAccessKeyText))
            {
                AccessKeyManager.Unregister(this.currentAccessKeyText, this);
                this.currentAccessKeyText = null;
            }
        }

        private void RebuildInlines()
        {
            // Clearing first means the inlines reflect only the current Text, Match and settings.
            this.Inlines.Clear();

            if (string.IsNullOrEmpty(this.Text))
            {
                return;
            }

            if (string.IsNullOrEmpty(this.Match))
            {
                this.AddPartialText(this.Text);
            }
            else
            {
                string remainingText = this.Text;
                int matchIndex;

                do
                {
                    // Underscores are removed only for the search, so matchIndex counts positions
                    // in the stripped text and must be mapped back to remainingText.
                    string remainingTextForMatchUnderscoresRemoved = this.RecognizesAccessKey ? remainingText.Replace(AccessKeyChar.ToString(), string.Empty) : remainingText;
                    matchIndex = remainingTextForMatchUnderscoresRemoved.IndexOf(this.Match, System.StringComparison.OrdinalIgnoreCase);

                    if (matchIndex > -1)
                    {
                        // Only the first underscore is checked. Example: "O_pen file" with Match
                        // "file" strips to "Open file", where the match is at 5. The underscore at
                        // 1 comes before that, so matchIndex becomes 6, which is where "file"
                        // starts in the original text.
                        int indexOfAccessKeyChar = remainingText.IndexOf(AccessKeyChar);
                        if (indexOfAccessKeyChar > -1 &&
                            indexOfAccessKeyChar < matchIndex)
                        {
                            matchIndex++;
                        }

                        string starText = remainingText.Substring(0, matchIndex);
                        // GetMatchText widens the slice when it covers the underscore, so "Save
                        // _As" with Match "as" yields "_As" and the key can be underlined inside
                        // the highlight.
                        string matchText = this.GetMatchText(remainingText, matchIndex);

                        this.AddPartialText(starText);
                        this.AddMatchText(matchText);

                        // The search resumes after the match and stops when IndexOf returns -1;
                        // any tail left over becomes a plain run.
                        remainingText = remainingText.Substring(matchIndex + matchText.Length);
                    }
                }
                while (matchIndex >= 0);

                if (!string.IsNullOrEmpty(remainingText))
                {
                    this.AddPartialText(remainingText);
                }
            }
        }

        private string GetMatchText(string text, int matchIndex)
        {
            int matchTextLength = this.Match.Length;

            // Grows by at most one character, covering the single underscore the search may have
            // skipped inside this slice.
            if (this.RecognizesAccessKey &&
                text.Substring(matchIndex, matchTextLength).Contains(AccessKeyChar))
            {
                matchTextLength++;
            }

            return text.Substring(matchIndex, matchTextLength);
        }

        private void AddPartialText(string text)
        {
            this.AddTextCore(text, (str) => new Run(str));
        }

        private void AddMatchText(string text)
        {
            this.AddTextCore(text, this.CreateMatchRun);
        }

        /// <summary>
        /// Builds inlines for one piece of text with the given factory, so plain and highlighted
        /// pieces share the access key handling.
        /// </summary>
        private void AddTextCore(string text, Func<string, Inline> runFactory)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var accessKeyIndex = 0;

            if (this.RecognizesAccessKey)
            {
                // An underscore in the last position has no key after it and falls through to a
                // single run. Example: "Save _As" splits into "Save ", key "A" and "s". Any part
                // that is empty or only whitespace adds no inline.
                if ((accessKeyIndex = text.IndexOf(AccessKeyChar)) > -1 && accessKeyIndex < text.Length - 1)
                {
                    var startText = text.Substring(0, accessKeyIndex);
                    var accessKey = text.Substring(accessKeyIndex + 1, 1);
                    var endText = text.Substring(accessKeyIndex + 2);

                    var inlines = new List<Inline>();

                    if (!string.IsNullOrWhiteSpace(startText))
                    {
                        inlines.Add(runFactory(startText));
                    }

                    if (!string.IsNullOrWhiteSpace(accessKey))
                    {
                        // The key is still built by runFactory, so a key inside a match keeps
                        // MatchStyle under the underline.
                        inlines.Add(new Underline(runFactory(accessKey)));
                    }

                    if (!string.IsNullOrWhiteSpace(endText))
                    {
                        inlines.Add(runFactory(endText));
                    }

                    this.Inlines.AddRange(inlines);

                    // Registration happens during the rebuild, which is why callers unregister the
                    // previous key beforehand.
                    this.RegisterAccessKeyIfNecessary(accessKey);

                    return;
                }
            }

            // Reached when access keys are off or no usable underscore exists; the whole piece
            // becomes one inline.
            this.Inlines.Add(runFactory(text));
        }

        private Inline CreateMatchRun(string text)
        {
            var run = new Run(text);
            // Binding Style instead of copying it lets a MatchStyle change restyle existing match
            // runs without a rebuild, since that property has no change callback.
            run.SetBinding(FrameworkContentElement.StyleProperty, new Binding(MatchStyleProperty.Name) { Source = this });

            return run;
        }
    }
}
