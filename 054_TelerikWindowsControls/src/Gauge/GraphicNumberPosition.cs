using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// A number box that draws its content with a data template picked by Selector. Subclasses have
    /// to set Selector.
    /// </summary>
    public class GraphicNumberPosition : NumberPosition
    {
        /// <summary>
        /// Initializes static members of the <see cref="GraphicNumberPosition"/> class.
        /// </summary>
        static GraphicNumberPosition()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GraphicNumberPosition), new FrameworkPropertyMetadata(typeof(GraphicNumberPosition)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphicNumberPosition"/> class.
        /// </summary>
        public GraphicNumberPosition()
        {
        }

        /// <summary>
        /// Must be set before content is assigned; it is null in this class and is set by
        /// subclasses such as HexagonalNumberPosition.
        /// </summary>
        protected NumberTemplateSelector Selector { get; set; }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // A ContentPropertyBridge hands on its Content; any other content, null included, is
            // itself given to the selector.
            var o = newContent as ContentPropertyBridge;
            this.ContentTemplate = this.Selector.SelectTemplate(o != null ? o.Content : newContent, this);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Runs after the base overrides, so the last key set here wins.
            StyleManager.SetDefaultStyleKey(this, typeof(GraphicNumberPosition));
        }
    }
}
