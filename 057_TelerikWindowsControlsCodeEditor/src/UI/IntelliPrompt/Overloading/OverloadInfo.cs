/*
 * Describes one overload as a signature and an optional description held as text Spans, and hands
 * out TextBlocks that display them. The string constructors wrap each text in a Run inside a new
 * Span, and null or empty text becomes a null Span.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt.Overloading
{
    public class OverloadInfo
    {
        private TextBlock signatureTextBlock; 
        private TextBlock descriptionTextBlock;

        public UIElement SignatureUIElement
        {
            get
            {
                // Built once and cached, so every call returns the same TextBlock and the Span is
                // added only once, since a WPF inline can belong to just one parent; null when
                // there is no signature.
                if (this.Signature != null && this.signatureTextBlock == null)
                {
                    this.signatureTextBlock = new TextBlock();
                    this.signatureTextBlock.Inlines.Add(this.Signature);
                }

                return this.signatureTextBlock;
            }
        }

        public UIElement DescriptionUIElement
        {
            get
            {
                // Same lazy caching as the signature; a missing description yields null.
                if (this.Description != null && this.descriptionTextBlock == null)
                {
                    this.descriptionTextBlock = new TextBlock();
                    this.descriptionTextBlock.Inlines.Add(this.Description);
                }

                return this.descriptionTextBlock;
            }
        }
        
        /// <summary>
        /// Private setters fix both Spans at construction, so the cached TextBlocks stay in step
        /// with them.
        /// </summary>
        public Span Signature { get; private set; }
        public Span Description { get; private set; }

        public OverloadInfo(string signature)
            : this(signature, null)
        {
        }

        public OverloadInfo(Span signature)
            : this(signature, null)
        {
        }

        public OverloadInfo(string signature, string description)
        {
            this.Signature = OverloadInfo.CreateSpanFromString(signature);
            this.Description = OverloadInfo.CreateSpanFromString(description);
        }

        public OverloadInfo(Span signature, Span description)
        {
            this.Signature = signature;
            this.Description = description;
        }

        private static Span CreateSpanFromString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
        
            Run run = new Run()
            {
                Text = text
            };
            return new Span()
            {
                Inlines =
                {
                    run
                }
            };
        }
    }
}
