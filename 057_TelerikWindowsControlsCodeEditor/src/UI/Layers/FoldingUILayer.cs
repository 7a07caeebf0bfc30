/*
 * Shows a clickable button with the region's title for each folded region on a visible line,
 * placed over the region's text and centred on it vertically. Buttons come from the layer's pool.
 * The dictionary maps each button to its region so that click handlers can find the region. A
 * single click moves the caret past the region and selects it. A double click removes the button,
 * returns it to the pool and unfolds the region. Pool reset detaches both handlers, so a reused
 * button is subscribed only once.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.CodeEditor.Folding;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    /// <summary>
    /// Represents a layer that is reponsible for displaying of the <c>FoldedRegionButton</c>s.
    /// </summary>
    public class FoldingUILayer : PooledUILayer
    {
        /// <summary>
        /// Rebuilt on every UI update; holds only the buttons currently shown.
        /// </summary>
        private readonly Dictionary<FoldedRegionButton, FoldingRegion> buttonToFoldingRegion;

        /// <summary>
        /// Gets the name of the layer.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Folding";
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FoldingUILayer"/> class.
        /// </summary>
        public FoldingUILayer()
        {
            this.buttonToFoldingRegion = new Dictionary<FoldedRegionButton, FoldingRegion>();
        }

        /// <summary>
        /// Override this method to provide your functionality for update of the UI.
        /// </summary>
        /// <param name="updateContext">The update context.</param>
        protected override void UpdateUIOverride(UIUpdateContext updateContext)
        {
            List<FoldingRegion> regionsToShow = new List<FoldingRegion>();
            foreach (int visibleLineNumber in updateContext.VisibleLineNumbers)
            {
                FoldingRegion region = updateContext.Editor.FoldingManager.GetTopmostFoldedRegionForLine(visibleLineNumber);
                if (region != null)
                {
                    regionsToShow.Add(region);
                }
            }

            // Clear returns the old buttons to the pool, which also unhooks their handlers, so the
            // map must be emptied with them.
            this.buttonToFoldingRegion.Clear();
            this.Clear(); // removes the previous UIElements from the container

            foreach (FoldingRegion region in regionsToShow)
            {
                // Get the rectangle where the FoldedRegionButton will appear
                Rect foldedRegionButtonRect = updateContext.Editor.GetLinePartBoundingRectangle(new Span(region.Span.Start, region.Title.Length), false);
                // For example, a rectangle with Top 40 and Height 16 gives a centre of 48; a
                // button 20 high is then placed at top 38.
                double foldedRegionButtonCenter = foldedRegionButtonRect.Top + foldedRegionButtonRect.Height / 2;

                FoldedRegionButton foldedRegionButton = this.GetElementFromPool<FoldedRegionButton>();
                this.buttonToFoldingRegion.Add(foldedRegionButton, region);

                this.Container.Children.Add(foldedRegionButton);
                foldedRegionButton.Text = region.Title;
                // Measured with unbounded size so DesiredSize reflects the title before the button
                // is positioned.
                foldedRegionButton.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                ToolTipService.SetToolTip(foldedRegionButton, region.FoldedToolTipContent);
                
                // Safe to subscribe here each time because pooling removed the previous
                // subscriptions.
                foldedRegionButton.MouseLeftButtonDown += this.FoldedRegionButton_MouseLeftButtonDown;
                foldedRegionButton.DoubleClick += this.FoldedRegionButton_DoubleClick;

                double foldedRegionButtonHeight = foldedRegionButton.DesiredSize.Height;
                Canvas.SetTop(foldedRegionButton, foldedRegionButtonCenter - foldedRegionButtonHeight / 2);
                Canvas.SetLeft(foldedRegionButton, foldedRegionButtonRect.Left + 1);
            }
        }

        private void FoldedRegionButton_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FoldedRegionButton foldedRegionButton = (FoldedRegionButton)sender;
            FoldingRegion foldingRegion;
            // A button that is not in the map clears the selection instead.
            if (this.buttonToFoldingRegion.TryGetValue(foldedRegionButton, out foldingRegion))
            {
                e.Handled = true;
                this.MoveCaretPosition(foldingRegion);
                // The selection covers the region plus one character after it, clamped to the
                // document length. A region 10..20 in a document of length 30 selects 10..21; in
                // one of length 20 it selects 10..20.
                this.AssociatedEditor.Selection.Select(Span.FromBounds(foldingRegion.Span.Start, System.Math.Min(foldingRegion.Span.End + 1, this.AssociatedEditor.Document.CurrentSnapshot.Length)));
            }
            else 
            {
                this.AssociatedEditor.Selection.Clear();
            }
        }

        private void MoveCaretPosition(FoldingRegion foldingRegion)
        {
            // When the region reaches the end of the document, End + 1 would exceed the length and
            // MoveToIndex would reject it, so the caret goes to the region start instead.
            if (this.AssociatedEditor.Document.CurrentSnapshot.Length <= foldingRegion.Span.End)
            {
                this.AssociatedEditor.CaretPosition.MoveToIndex(foldingRegion.Span.Start);
            }
            else
            {
                this.AssociatedEditor.CaretPosition.MoveToIndex(foldingRegion.Span.End + 1);
            }
        }

        private void FoldedRegionButton_DoubleClick(object sender, System.EventArgs e)
        {
            FoldedRegionButton foldedRegionButton = (FoldedRegionButton)sender;
            // Uses the indexer, so the button must already be mapped, or a KeyNotFoundException is
            // thrown.
            FoldingRegion foldingRegion = this.buttonToFoldingRegion[foldedRegionButton];

            // The button is taken out of the container and the map and pooled before unfolding, so
            // it is not left on screen for an unfolded region.
            this.Container.Children.Remove(foldedRegionButton);
            this.buttonToFoldingRegion.Remove(foldedRegionButton);
            this.AddElementToPool(foldedRegionButton);

            foldingRegion.IsFolded = false;
        }

        /// <summary>
        /// Resets the properties of the pooled types.
        /// </summary>
        /// <param name="element">The element.</param>
        protected override void ResetPooledElementProperties(object element)
        {
            // Only buttons carry handlers from this layer; other elements need no reset.
            FoldedRegionButton foldedRegionButton = element as FoldedRegionButton;
            if (foldedRegionButton != null)
            {
                foldedRegionButton.MouseLeftButtonDown -= this.FoldedRegionButton_MouseLeftButtonDown;
                foldedRegionButton.DoubleClick -= this.FoldedRegionButton_DoubleClick;
            }
        }
    }
}
