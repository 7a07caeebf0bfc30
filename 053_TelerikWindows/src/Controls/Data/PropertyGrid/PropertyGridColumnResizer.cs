using System;
using System.Linq;
using Telerik.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls.Data.PropertyGrid;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a visual element that allows the user to update the labels column width. It is displayed as a thin line between every two
    /// columns.
    /// </summary>
    public class PropertyGridColumnResizer : Control
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridColumnResizer" /> class.
        /// </summary>
        public PropertyGridColumnResizer()
        {
        }

        /// <summary>
        /// Initializes the <see cref="PropertyGridColumnResizer" /> class.
        /// </summary>
        static PropertyGridColumnResizer()
        {
            // Registers the class as its own default style key, so WPF looks up the theme style
            // for this exact type rather than for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGridColumnResizer), new FrameworkPropertyMetadata(typeof(PropertyGridColumnResizer)));
        }

        /// <summary>
        /// Raises the <see cref="FrameworkElement.Initialized" /> event. This method is invoked whenever <see cref="FrameworkElement.IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="RoutedEventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Sets the default style key again through StyleManager after base initialization, so
            // the themed style for this type is used when StyleManager themes are in effect.
            StyleManager.SetDefaultStyleKey(this, typeof(PropertyGridColumnResizer));
        }

        /// <summary>
        /// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> subclass to represent the <see cref="T:System.Windows.Controls.Control" />.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> that is used for the <see cref="T:System.Windows.Controls.Control" />.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The automation id is read and cached before the peer is built, so the peer can
            // report it without reading the attached property again.
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);
            return new PropertyGridColumnResizerAutomationPeer(this);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The Thumb is found in the applied template. If the template has no Thumb,
            // FirstOrDefault returns null and the next line throws.
            var thumb = this.ChildrenOfType<Thumb>().FirstOrDefault();

            // Each template application subscribes again. If the template is applied more than
            // once and yields the same Thumb, it would raise the handler more than once per drag.
            thumb.DragDelta += this.Thumb_DragDelta;
        }

        private PropertyGridPresenter parentPresenter;

        /// <summary>
        /// Gets the parent <see cref="PropertyGridPresenter"/> of this instance.
        /// </summary>
        private PropertyGridPresenter ParentPresenter
        {
            get
            {
                // The ancestor is looked up once and cached. Once it is found, it stays cached
                // even if the element is later moved under a different presenter.
                if (this.parentPresenter == null)
                {
                    this.parentPresenter = this.ParentOfType<PropertyGridPresenter>();
                }

                return this.parentPresenter;
            }
        }

        /// <summary>
        /// Handles the <see cref="Thumb.DragDelta"/> event for the inner <see cref="Thumb"/> element.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.ParentPresenter != null)
            {
                // The drag delta adds to the current width in pixels and is clamped at zero. For
                // example, a width of 120 with a HorizontalChange of -150 gives 0, not -30. Star
                // or Auto units are dropped, because the new GridLength is always in pixels.
                this.ParentPresenter.LabelColumnWidth = new GridLength(Math.Max(0, this.ParentPresenter.LabelColumnWidth.Value + e.HorizontalChange));
            }
        }

        private void AdjustLabelDelta(double delta, Grid grid)
        {
            if (grid != null && grid.ColumnDefinitions.Count >= 2)
            {
                ColumnDefinition labelColumn = null;

                // A three-column grid is treated as having a leading column, so the label column
                // is the second one. A two-column grid starts with the label column.
                if (grid.ColumnDefinitions.Count == 3)
                {
                    labelColumn = grid.ColumnDefinitions[1];
                }
                else if (grid.ColumnDefinitions.Count == 2)
                {
                    labelColumn = grid.ColumnDefinitions[0];
                }
                else
                {
                    // Any count other than 2 or 3 leaves the widths unchanged.
                    return;
                }

                // Only the numeric Value is kept, so a star or auto width becomes a pixel width.
                // The result is clamped at zero.
                labelColumn.Width = new GridLength(Math.Max(0, labelColumn.Width.Value + delta));
            }
        }

        internal string CachedAutomationId { get; set; }
    }
}
