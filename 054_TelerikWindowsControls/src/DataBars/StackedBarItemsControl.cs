using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Represents an ItemsControl that displays the individual levels of a stacked data bar.
    /// </summary>
    public class StackedBarItemsControl : FastItemsControl<StackedBarItem, Grid>
    {
        /// <summary>
        /// The binding paths in OnItemsChanged use these names, so each must match its registered
        /// property name or the binding silently finds nothing.
        /// </summary>
        private const string BarHeightPercentPropertyName = "BarHeightPercent";
        private const string BarBorderThicknessPropertyName = "BarBorderThickness";
        private const string ShowToolTipsPropertyName = "ShowToolTips";
        private const string BarStylePropertyName = "BarStyle";

        /// <summary>
        /// Identifies the BarHeightPercent dependency property.
        /// </summary>
        public static readonly DependencyProperty BarHeightPercentProperty =
            DependencyProperty.Register("BarHeightPercent", typeof(double), typeof(StackedBarItemsControl), new PropertyMetadata());
        /// <summary>
        /// Identifies the BarBrushes dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBrushesProperty =
            DependencyProperty.Register("BarBrushes", typeof(BrushCollection), typeof(StackedBarItemsControl), new PropertyMetadata(BarBrushesPropertyChanged));
        /// <summary>
        /// Identifies the BarBorderBrushes dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBorderBrushesProperty =
            DependencyProperty.Register("BarBorderBrushes", typeof(BrushCollection), typeof(StackedBarItemsControl), new PropertyMetadata(BarBorderBrushesPropertyChanged));
        /// <summary>
        /// Identifies the BarBorderThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty BarBorderThicknessProperty =
            DependencyProperty.Register("BarBorderThickness", typeof(double), typeof(StackedBarItemsControl), new PropertyMetadata());
        /// <summary>
        /// Identifies the BarStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty BarStyleProperty =
            DependencyProperty.Register("BarStyle", typeof(Style), typeof(StackedBarItemsControl), new PropertyMetadata());
        /// <summary>
        /// Identifies the ShowToolTips dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowToolTipsProperty =
            DependencyProperty.Register("ShowToolTips", typeof(bool), typeof(StackedBarItemsControl), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the height of the BarShapes in the collection in percent not taking border thickness into account. Set to Double.NaN to measure the height from the size of the ItemsControl.
        /// </summary>
        public double BarHeightPercent
        {
            get { return (double)this.GetValue(StackedBarItemsControl.BarHeightPercentProperty); }
            set { this.SetValue(StackedBarItemsControl.BarHeightPercentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of Brush objects that are used to set the Fill property of the BarItems in the collection. Once the list is exhausted, the brushes repeat from the beginning.
        /// </summary>
        public BrushCollection BarBrushes
        {
            get { return (BrushCollection)this.GetValue(StackedBarItemsControl.BarBrushesProperty); }
            set { this.SetValue(StackedBarItemsControl.BarBrushesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the collection of Brush objects that are used to set the Stroke property of the BarItems in the collection. Once the list is exhausted, the brushes repeat from the beginning.
        /// </summary>
        public BrushCollection BarBorderBrushes
        {
            get { return (BrushCollection)this.GetValue(StackedBarItemsControl.BarBorderBrushesProperty); }
            set { this.SetValue(StackedBarItemsControl.BarBorderBrushesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the thickness of the BarItems in the collection.
        /// </summary>
        public double BarBorderThickness
        {
            get { return (double)this.GetValue(StackedBarItemsControl.BarBorderThicknessProperty); }
            set { this.SetValue(StackedBarItemsControl.BarBorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Style to apply to the BarItems in the collection.
        /// </summary>
        public Style BarStyle
        {
            get { return (Style)this.GetValue(StackedBarItemsControl.BarStyleProperty); }
            set { this.SetValue(StackedBarItemsControl.BarStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tooltips over the BarItems is shown or not.
        /// </summary>
        public bool ShowToolTips
        {
            get { return (bool)this.GetValue(StackedBarItemsControl.ShowToolTipsProperty); }
            set { this.SetValue(StackedBarItemsControl.ShowToolTipsProperty, value); }
        }

        /// <summary>
        /// Invoked whenever the Items collection is modified.
        /// </summary>
        protected override void OnItemsChanged()
        {
            // Every child is rebound and recoloured on each change, because an insert or removal
            // shifts the index that picks each item's brush.
            for (int I = 0; I < this.Children.Count; ++I)
            {
                // Children that are not StackedBarItem are skipped, but they still use up an
                // index, so brushes are chosen by position among all children.
                StackedBarItem item = this.Children[I] as StackedBarItem;
                if (item != null)
                {
                    // Bindings with this control as Source let later changes to these properties
                    // reach every item without walking the children again.
                    item.SetBinding(StackedBarItem.BarHeightPercentProperty, new Binding(StackedBarItemsControl.BarHeightPercentPropertyName) { Source = this });
                    // Brushes are assigned once rather than bound, so changes to the brush
                    // collections must be pushed through UpdateBarBrushes and
                    // UpdateBarBorderBrushes.
                    item.BarBrush = this.GetCorrespondingBrush(I);
                    item.BarBorderBrush = this.GetCorrespondingBorderBrush(I);
                    item.SetBinding(StackedBarItem.BarBorderThicknessProperty, new Binding(StackedBarItemsControl.BarBorderThicknessPropertyName) { Source = this });
                    item.SetBinding(StackedBarItem.ShowToolTipProperty, new Binding(StackedBarItemsControl.ShowToolTipsPropertyName) { Source = this });
                    item.SetBinding(StackedBarItem.BarStyleProperty, new Binding(StackedBarItemsControl.BarStylePropertyName) { Source = this });
                }
            }
        }

        /// <summary>
        /// The callback casts without a null check; it is registered only on this class, so the
        /// sender is always a StackedBarItemsControl.
        /// </summary>
        private static void BarBrushesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            StackedBarItemsControl view = sender as StackedBarItemsControl;
            view.OnBarBrushesPropertyChanged(e);
        }

        private static void BarBorderBrushesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            StackedBarItemsControl view = sender as StackedBarItemsControl;
            view.OnBarBorderBrushesPropertyChanged(e);
        }

        /// <summary>
        /// The handler moves from the old collection to the new one. Otherwise edits to a replaced
        /// collection would keep recolouring this control, and edits to the new one would be
        /// missed.
        /// </summary>
        private void OnBarBrushesPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            BrushCollection oldValue = e.OldValue as BrushCollection;
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= this.BarBrushesCollectionChanged;
            }

            BrushCollection newValue = e.NewValue as BrushCollection;
            if (newValue != null)
            {
                newValue.CollectionChanged += this.BarBrushesCollectionChanged;
            }

            // Recolours right away, so assigning null or an empty collection clears every item's
            // fill.
            this.UpdateBarBrushes();
        }

        /// <summary>
        /// Mirrors OnBarBrushesPropertyChanged for the border brushes and keeps the same
        /// unhook-then-hook order.
        /// </summary>
        private void OnBarBorderBrushesPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            BrushCollection oldValue = e.OldValue as BrushCollection;
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= this.BarBorderBrushesCollectionChanged;
            }

            BrushCollection newValue = e.NewValue as BrushCollection;
            if (newValue != null)
            {
                newValue.CollectionChanged += this.BarBorderBrushesCollectionChanged;
            }

            this.UpdateBarBorderBrushes();
        }

        /// <summary>
        /// Any add, remove, replace or reset in the collection reapplies all brushes, because the
        /// modulo mapping can move every item to a different brush.
        /// </summary>
        private void BarBrushesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateBarBrushes();
        }

        private void BarBorderBrushesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.UpdateBarBorderBrushes();
        }

        /// <summary>
        /// Applies only the fill brush. Other item properties are bound and need no refresh here.
        /// </summary>
        private void UpdateBarBrushes()
        {
            for (int I = 0; I < this.Children.Count; I++)
            {
                StackedBarItem item = this.Children[I] as StackedBarItem;
                if (item != null)
                {
                    item.BarBrush = this.GetCorrespondingBrush(I);
                }
            }
        }

        private void UpdateBarBorderBrushes()
        {
            for (int I = 0; I < this.Children.Count; I++)
            {
                StackedBarItem item = this.Children[I] as StackedBarItem;
                if (item != null)
                {
                    item.BarBorderBrush = this.GetCorrespondingBorderBrush(I);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no collection or it is empty, which also avoids a modulo by
        /// zero.
        /// </summary>
        private System.Windows.Media.Brush GetCorrespondingBrush(int itemIndex)
        {
            if (this.BarBrushes == null || this.BarBrushes.Count == 0)
            {
                return null;
            }

            // Brushes repeat cyclically. With 3 brushes, item 4 gets brush 4 % 3 = 1.
            return this.BarBrushes[itemIndex % this.BarBrushes.Count];
        }

        private System.Windows.Media.Brush GetCorrespondingBorderBrush(int itemIndex)
        {
            if (this.BarBorderBrushes == null || this.BarBorderBrushes.Count == 0)
            {
                return null;
            }

            // Border brushes cycle on their own count, so fills and borders can have different
            // lengths. With 2 border brushes and 3 fills, item 3 gets border 1 and fill 0.
            return this.BarBorderBrushes[itemIndex % this.BarBorderBrushes.Count];
        }
    }
}
