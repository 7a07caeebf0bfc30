using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    /// <summary>
    /// Layer class. It creates UIElements according to the assigned UIProviders. The Layer
    /// is responsible for the creation of the UIElements and their rearrangement towards the document
    /// visible area.
    /// </summary>
    public abstract class UILayer
    {
        private readonly List<IUIProvider> providers;
        private readonly Canvas container;
        /// <summary>
        /// Last context passed to UpdateUI(UIUpdateContext). The parameterless UpdateUI replays it
        /// for as long as it reports IsValid.
        /// </summary>
        private UIUpdateContext updateContextCache;
        private RadCodeEditor associatedEditor;

        /// <summary>
        /// Gets the name of <see cref="UILayer"/>.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Gets the UI container.
        /// </summary>
        public Canvas Container
        {
            get
            {
                return container;
            }
        }

        /// <summary>
        /// Gets the associated editor.
        /// </summary>
        /// <value>The associated editor.</value>
        protected RadCodeEditor AssociatedEditor
        {
            get
            {
                return this.associatedEditor;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UILayer"/> class.
        /// </summary>
        public UILayer()
        {
            this.providers = new List<IUIProvider>();
            this.container = new Canvas();
        }

        /// <summary>
        /// Updates the UI if the last <see cref="UIUpdateContext"/> is still valid.
        /// </summary>
        /// <returns><c>true</c> if the <see cref="UIUpdateContext"/> is still valid; <c>false</c> otherwise.</returns>
        public bool UpdateUI()
        {
            // Returns false without drawing when no context was ever given or the cached one is no
            // longer valid.
            if (this.updateContextCache != null && this.updateContextCache.IsValid)
            {
                this.UpdateUI(this.updateContextCache);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Update UI.
        /// </summary>
        public void UpdateUI(UIUpdateContext updateContext)
        {
            // Called before the field changes, so an override still reads the previous editor from
            // AssociatedEditor.
            if (this.associatedEditor != updateContext.Editor)
            {
                this.OnAssociatedEditorChanged(this.associatedEditor, updateContext.Editor);
                this.associatedEditor = updateContext.Editor;
            }

            this.updateContextCache = updateContext;

            // Order is providers, clip, subclass update, then transforms. TranslateAndScale must
            // run last because it transforms only the children present at that moment.
            foreach (IUIProvider provider in this.providers)
            {
                provider.UpdateUI(updateContext);
            }

            // Clips content to the viewport rectangle starting at the container origin.
            this.Container.Clip = new RectangleGeometry()
            {
                Rect = new Rect(0, 0, updateContext.Viewport.Width, updateContext.Viewport.Height)
            };

            this.UpdateUIOverride(updateContext);

            this.TranslateAndScale(updateContext);
        }

        /// <summary>
        /// Occurs when the associated <see cref="RadCodeEditor"/> has changed.
        /// </summary>
        protected virtual void OnAssociatedEditorChanged(RadCodeEditor oldEditor, RadCodeEditor newEditor)
        {
        }

        /// <summary>
        /// Override this method to provide your functionality for update of the UI.
        /// </summary>
        /// <param name="updateContext">The update context.</param>
        protected virtual void UpdateUIOverride(UIUpdateContext updateContext)
        { 
        
        }

        /// <summary>
        /// Translates and scales the UI elements.
        /// </summary>
        /// <param name="updateContext">The update context.</param>
        protected virtual void TranslateAndScale(UIUpdateContext updateContext)
        {
            // Scrolling shifts each child and scaling applies to the container afterwards, so
            // offsets are in unscaled units. A vertical offset of 120 moves an element at top 150
            // to 30, and the container scale is then applied.
            RadCodeEditor owner = updateContext.Editor;

            TranslateTransform translateTransform = new TranslateTransform()
            {
                X = -owner.EditorPresenter.HorizontalScrollOffset,
                Y = -owner.EditorPresenter.VerticalScrollOffset
            };

            ScaleTransform scaleTransform = new ScaleTransform()
            {
                ScaleX = owner.ScaleFactor.Width,
                ScaleY = owner.ScaleFactor.Height
            };

            container.RenderTransform = scaleTransform;

            // Children added after this call have no translation until the next update.
            foreach (UIElement element in container.Children)
            {
                element.RenderTransform = translateTransform;
            }
        }

        internal void AddUIProvider(IUIProvider uiProvider)
        {
            // A provider added twice runs twice per update.
            uiProvider.Owner = this;
            this.providers.Add(uiProvider);
        }

        /// <summary>
        /// Clears the <see cref="Container.Children"/>.
        /// </summary>
        public virtual void Clear()
        {
            // Removes the children without pooling them.
            this.container.Children.Clear();
        }
    }
}
