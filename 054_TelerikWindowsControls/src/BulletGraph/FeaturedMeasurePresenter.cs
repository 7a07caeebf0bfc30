using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.BulletGraph;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Represents a <see cref="ContentControl"/>.
    /// Contains a Featured measure or a Projected measure.
    /// </summary>
    /// <remarks>
    /// For more information, see <see cref="FeaturedMeasure"/> and <see cref="ProjectedMeasure"/>.
    /// </remarks>
    public class FeaturedMeasurePresenter : ContentControl
    {
        static FeaturedMeasurePresenter()
        {
            // Sets the default style key so WPF looks up the style for this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FeaturedMeasurePresenter), new FrameworkPropertyMetadata(typeof(FeaturedMeasurePresenter)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeaturedMeasurePresenter" /> class.
        /// </summary>
        public FeaturedMeasurePresenter()
        {
        }

        /// <summary>
        /// Raises <see cref="E:System.Windows.FrameworkElement.Initialized" />. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs" /> that contains the event data.</param>
        [System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The default style key is set again once initialized, through the library's
            // StyleManager.
            StyleManager.SetDefaultStyleKey(this, typeof(FeaturedMeasurePresenter));
        }

        /// <summary>
        /// Creates the automation peer for the projected or the featured measure shown by this presenter.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            var parent = this.GetVisualParent<RadBulletGraphBase>();
            // A presenter whose content equals the graph's projected measure gets a projected
            // peer; all others, and those outside a graph, get a featured peer.
            if (parent != null && this.Content != null && this.Content.Equals(parent.ProjectedMeasureInternal))
            {
                return new ProjectedMeasureAutomationPeer(this);
            }

            return new FeaturedMeasureAutomationPeer(this);
        }

        /// <summary>
        /// Called when the content is changed.
        /// </summary>
        /// <param name="oldContent">The old content.</param>
        /// <param name="newContent">The new content.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // The inner panel is measured again so the new content is laid out.
            this.InvalidateChildren();
            // The template is applied at once so its parts exist for the new content.
            this.ApplyTemplate();
        }

        private void InvalidateChildren()
        {
            Panel panel = this.FindChildByType<Panel>();
            if (panel == null)
            {
                return;
            }
            panel.InvalidateMeasure();
        }
    }
}
