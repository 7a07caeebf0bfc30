using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls.CodeEditor.Measurement;
using Telerik.Windows.Controls.CodeEditor.UI;
using Telerik.Windows.Controls.CodeEditor.Folding;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.Layout
{
    /// <summary>
    /// Represents the properties that can affect the layout.
    /// </summary>
    class LayoutProperties
    {
        /// <summary>
        /// The editor who is calling these properties.
        /// </summary>
        private readonly RadCodeEditor editor;

        /// <summary>
        /// Gets a value that indicates whether only monospaced type faces are used.
        /// </summary>
        public bool IsMonospaced
        {
            get
            {
                // Every getter reads the editor live, so values may differ between two calls if
                // the editor changes in between.
                return this.editor.IsMonospaced;
            }
        }

        /// <summary>
        /// Gets the size of the font in effective pixels.
        /// </summary>
        public double FontSize
        {
            get
            {
                return this.editor.FontSize;
            }
        }

        /// <summary>
        /// Gets the font family of the text.
        /// </summary>
        public FontFamily FontFamily
        {
            get
            {
                return this.editor.FontFamily;
            }
        }

        /// <summary>
        /// Gets the font weight of the text.
        /// </summary>
        public FontWeight FontWeight
        {
            get
            {
                return this.editor.FontWeight;
            }
        }

        /// <summary>
        /// Gets the font style of the text.
        /// </summary>
        public FontStyle FontStyle
        {
            get
            {
                return this.editor.FontStyle;
            }
        }

        /// <summary>
        /// Gets a value that indicates the way that words are wrapped when they continue onto a new line.
        /// </summary>
        public WordWrapMode WordWrapMode
        {
            get
            {
                // Wrap mode and tab size are read from the editor's Properties object, while font
                // values come from the control itself.
                return this.editor.Properties.WordWrapMode;
            }
        }

        /// <summary>
        /// Gets the current <see cref="TextSnapshot"/> instance which is used in the wrapping process.
        /// </summary>
        public Telerik.Windows.Documents.Code.Text.TextSnapshot CurrentSnapshot
        {
            get
            {
                // This is the snapshot current at the time of the call, not one fixed when this
                // object was created.
                return this.editor.Document.CurrentSnapshot;
            }
        }

        /// <summary>
        /// Gets the number of characters that correspond to a tabulation.
        /// </summary>
        public int TabSize
        {
            get
            {
                return this.editor.Properties.TabSize;
            }
        }

        /// <summary>
        /// Gets the used folding manager.
        /// </summary>
        public FoldingManager FoldingManager
        {
            get { return this.editor.FoldingManager; }
        }

        /// <summary>
        /// Initializes a new instance of the LayoutProperties class.
        /// </summary>
        /// <param name="editor">The editor which properties will be used in the layout properties.</param>
        public LayoutProperties(RadCodeEditor editor)
        {
            // The editor cannot be null, because every getter dereferences it without a check.
            Guard.ThrowExceptionIfNull(editor, "editor");

            this.editor = editor;
        }

        /// <summary>
        /// Converts the layout properties to concrete <see cref="FontProperties"/>.
        /// </summary>
        /// <returns>Instance of <see cref="FontProperties"/> containing the same values as the current layout.</returns>
        public FontProperties ToFontProperties()
        {
            // This takes a snapshot of the current values. The layout compares these snapshots
            // with != to detect font or tab changes, and WordWrapMode is not part of it.
            return new FontProperties(this.FontFamily, this.FontSize, this.FontWeight, this.FontStyle, this.IsMonospaced, this.TabSize);
        }
    }
}
