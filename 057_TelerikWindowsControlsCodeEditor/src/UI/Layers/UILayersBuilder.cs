/*
 * Fills a UILayerStack by appending seven layers in a fixed order, from text highlight to folding.
 * BuildUILayers is virtual so a derived builder can add, drop or reorder layers.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    /// <summary>
    /// Default UI layers builder.
    /// </summary>
    public class UILayersBuilder
    {
        /// <summary>
        /// Builds UI layers.
        /// </summary>
        public virtual void BuildUILayers(UILayerStack uiLayers)
        {
            uiLayers.AddLast(new TextHighlightUILayer());
            uiLayers.AddLast(new TextBorderUILayer());
            uiLayers.AddLast(new TextUnderlineUILayer());
            uiLayers.AddLast(new TextUILayer());
            uiLayers.AddLast(new TextToolTipUILayer());
            uiLayers.AddLast(new SelectionUILayer());
            uiLayers.AddLast(new FoldingUILayer());
        }
    }
}
