using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.DataVisualization.Common;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Items control that builds one scale measure per step of its range and shows each as a label
    /// tick oriented like the graph.
    /// </summary>
    public class QuantitativeScaleContainer : BulletGraphContainerBase
    {
        public static readonly DependencyProperty TextFormatStringProperty;

        /// <summary>
        /// Initializes static members of the <see cref="T:QuantitativeScaleContainer"/> class.
        /// </summary>
        static QuantitativeScaleContainer()
        {
            TextFormatStringProperty =
                DependencyProperty.Register(
                "TextFormatString",
                typeof(string),
                typeof(QuantitativeScaleContainer),
                new PropertyMetadata(new PropertyChangedCallback(OnTextFormatStringPropertyChanged)));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuantitativeScaleContainer), new FrameworkPropertyMetadata(typeof(QuantitativeScaleContainer)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:QuantitativeScaleContainer"/> class.
        /// </summary>
        public QuantitativeScaleContainer()
        {
        }

        /// <summary>
        /// Gets or sets the text format string
        /// </summary>
        public string TextFormatString
        {
            get
            {
                return (string)this.GetValue(TextFormatStringProperty);
            }
            set
            {
                this.SetValue(TextFormatStringProperty, value);
            }
        }

        /// <summary>
        /// Creates the label tick that is used to display a scale item, according to the orientation.
        /// </summary>
        /// <returns>The element that is used to display a scale item.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // The orientation is read when each container is created, so ticks that already exist
            // keep their type.
            if (RadBulletGraphBase.GetOrientation(this) == Orientation.Horizontal)
            {
                return new HorizontalLabelTick();
            }
            else
            {
                return new VerticalLabelTick();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(QuantitativeScaleContainer));
        }

        /// <summary>
        /// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to associate with the <see cref="T:System.Windows.Controls.Control"/> subclass.
        /// </summary>
        /// <returns>
        /// The class-specific subclass that is associated with the <see cref="T:System.Windows.Controls.Control"/> subclass.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new QuantitativeScaleContainerAutomationPeer(this);
        }

        /// <summary>
        /// Prepares the specified element to display the specified item. This method is called just before the element is added to the visual tree.
        /// </summary>
        /// <param name="element">The container element that is used to display the specified item.</param>
        /// <param name="item">The item that returns a value indicating whether the container element type is supported.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // Containers inherit the theme of this control.
            StyleManager.SetThemeFromParent(element, this);
        }

        /// <summary>
        /// This method is called when the Range dependency property has changed.
        /// </summary>
        protected override void OnRangeChanged()
        {
            // The old items are cleared first, so an invalid range leaves the scale empty rather
            // than stale.
            this.ItemsSource = null;

            var items = new List<MeasureBase>();
            // A step of zero or less would make the loop below never end.
            if (this.Range == null || this.Range.ActualStep <= 0)
            {
                return;
            }

            // Floating-point accumulation can drift, so the maximum may be skipped when the sum
            // overshoots it slightly.
            for (double i = this.Range.ActualMinValue; i <= this.Range.ActualMaxValue; i += this.Range.ActualStep)
            {
                // Each item copies the current format string; later changes are pushed by
                // SynchronizeTextFormatString.
                items.Add(new ScaleMeasure { Value = i, FormatString = this.TextFormatString });
            }
            this.ItemsSource = items;
        }

        private static void OnTextFormatStringPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var container = sender as QuantitativeScaleContainer;
            container.SynchronizeTextFormatString();
        }

        private void SynchronizeTextFormatString()
        {
            if (this.ItemsSource == null)
            {
                return;
            }

            // Assumes that every item in ItemsSource is a ScaleMeasure, which holds for the lists
            // built in OnRangeChanged.
            foreach (ScaleMeasure item in this.ItemsSource)
            {
                item.FormatString = this.TextFormatString;
            }
        }
    }
}
