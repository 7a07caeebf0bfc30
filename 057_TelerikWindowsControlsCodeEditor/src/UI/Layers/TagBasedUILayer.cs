using System;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    /// <summary>
    /// Represents a <see cref="UILayer"/> that is based on <see cref="ITagger{TTag}"/>.
    /// </summary>
    public abstract class TagBasedUILayer<TTag> : PooledUILayer
        where TTag : ITag
    {
        /// <summary>
        /// Span changed since the last update, or null when none was reported. It is handed to the
        /// subclass once and then cleared.
        /// </summary>
        private TextSnapshotSpan changedSnapshotSpanCache;
        /// <summary>
        /// Captured together with the tagger on the first update only.
        /// </summary>
        private RadCodeEditor associatedEditor;
        private ITagger<TTag> tagger;

        /// <summary>
        /// Gets the <see cref="ITagger{TTag}"/> which is providing the data for the model.
        /// </summary>
        protected ITagger<TTag> Tagger
        {
            get
            {
                return this.tagger;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TagBasedUILayer{TTag}" /> class.
        /// </summary>
        public TagBasedUILayer()
        {
        }

        /// <summary>
        /// Override this method to provide your functionality for update of the UI.
        /// </summary>
        /// <param name="updateContext">The update context.</param>
        protected sealed override void UpdateUIOverride(UIUpdateContext updateContext)
        {
            // Subscribes on the first update only; later updates reuse the tagger found then.
            this.AttachToEditorEvents(updateContext);

            this.UpdateUIOverride(updateContext, this.changedSnapshotSpanCache);

           // Cleared after use so the next update without a reported change passes null.
           this.changedSnapshotSpanCache = null;
        }

        private void AttachToEditorEvents(UIUpdateContext updateContext)
        {
            if (this.tagger == null)
            {
                this.associatedEditor = updateContext.Editor;
                // The result is used directly, so the registry must supply a tagger for TTag.
                this.tagger = updateContext.Editor.TaggersRegistry.GetTagger<TTag>();
                // Records the span and replays the last context. If that context is no longer
                // valid, nothing is drawn and the span stays cached for the next update.
                this.tagger.TagsChanged += (s, e) =>
                    {
                        this.changedSnapshotSpanCache = e.Span;
                        this.UpdateUI();
                    };
                
                this.associatedEditor.TextFormatDefinitions.Changed += (s, e) =>
                    {
                        // A format change affects the whole document, so the changed span is the
                        // full current snapshot.
                        this.changedSnapshotSpanCache = new TextSnapshotSpan(this.associatedEditor.Document.CurrentSnapshot, this.associatedEditor.Document.CurrentSnapshot.Span);
                        this.OnTextFormatDefinitionsRegistryChanged();
                        this.UpdateUI();
                    };
            }
        }

        /// <summary>
        /// Called when the <see cref="TextFormatDefinitions"/> of the associated editor has changed.
        /// </summary>
        protected virtual void OnTextFormatDefinitionsRegistryChanged()
        {
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        protected abstract void UpdateUIOverride(UIUpdateContext updateContext, TextSnapshotSpan changedSnapshotSpan);
    }
}
