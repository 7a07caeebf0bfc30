/*
 * Turns a cell value into a packed ARGB integer by looking it up in an ordered list of range-color
 * pairs. In absolute mode the raw value is looked up. In relative mode the value is first scaled
 * into 0..1 using the given minimum and maximum, so range bounds are then read as fractions.
 * Replacing the collection, adding or removing items, and editing any item's From, To or Color
 * each lead to RaiseChanged.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Telerik.Windows.Controls.WriteableBitmapExtensions;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a colorizer for <see cref="RadHeatMap"/> which works using a collection of HeatMapRangeColor objects.
    /// It works only in <see cref="RadHeatMap.IsAbsolute"/> mode.
    /// </summary>
    [ContentProperty("Colors")]
    public sealed class HeatMapRangeColorizer : HeatMapColorizer
    {
		/// <summary>
		/// Identifies the <see cref="Colors"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ColorsProperty = DependencyProperty.Register("Colors", typeof(HeatMapRangeColorCollection), typeof(HeatMapRangeColorizer), new PropertyMetadata(null, ColorsPropertyChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapRangeColorizer"/> class.
        /// </summary>
        public HeatMapRangeColorizer()
        {
			// The collection is assigned through the dependency property, so ColorsPropertyChanged
			// hooks its events from the start.
			this.Colors = new HeatMapRangeColorCollection();
        }

		/// <summary>
		/// Gets or sets the range-color collection. The color for a value is selected to be the color of the first HeatMapRangeColor whose range contains the value.
		/// </summary>
		[Description("Gets or sets the range-color collection. The color for a value is selected to be the color of the first HeatMapRangeColor whose range contains the value.")]
		public HeatMapRangeColorCollection Colors
		{
			get
			{
                return (HeatMapRangeColorCollection)this.GetValue(ColorsProperty);
			}
			set
			{
				this.SetValue(ColorsProperty, value);
			}
		}

		internal override int GetColorInAbsoluteValues(double value)
		{
			return this.GetColor(value);
		}

		internal override int GetColorInRelativeValues(double value, double minimum, double maximum)
		{
            // For example, with minimum 10, maximum 30 and value 25 the scaled value is 0.75,
            // which falls in a range such as From 0.5 To 1. When minimum is not below maximum, the
            // result is 0 and no range is checked.
            if (minimum < maximum)
            {
                var normalizedValue = (value - minimum) / (maximum - minimum);
                var color = this.GetColor(normalizedValue);
                return color;
            }

            return 0;
		}

		private static void ColorsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
            // Setting the same collection instance again does nothing, so its handlers are not
            // attached twice.
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            var colorizer = (HeatMapRangeColorizer)sender;
            colorizer.OnColorsChanged(e.OldValue as HeatMapRangeColorCollection);
        }

		/// <summary>
		/// A value at or below the first item's From takes the first color. Otherwise the first
		/// item whose closed range contains the value wins, so a shared bound goes to the earlier
		/// item. A value at or above the last item's To takes the last color, and a value in a gap
		/// gives 0. The list is used in stored order, not sorted. With [0,10] red and [20,30] blue:
		/// -5 and 10 give red, 35 gives blue, and 15 gives 0.
		/// </summary>
		private int GetColor(double value)
		{
			if (this.Colors == null || this.Colors.Count == 0 || double.IsNaN(value))
			{
				return 0;
			}

			if (value <= this.Colors[0].From)
			{
				var firstColor = this.Colors[0].Color.ToColorInt();
				return firstColor;
			}

			foreach (HeatMapRangeColor info in this.Colors)
			{
				if (info.From <= value && value <= info.To)
				{
					var intColor = info.Color.ToColorInt();
					return intColor;
				}
			}

			if (this.Colors[this.Colors.Count - 1].To <= value)
			{
			    var lastColor = this.Colors[this.Colors.Count - 1].Color.ToColorInt();
			    return lastColor;
			}

			return 0;
		}

        /// <summary>
        /// Handlers move from the old collection to the new one, then a single change is raised for
        /// the swap.
        /// </summary>
        private void OnColorsChanged(HeatMapRangeColorCollection oldColors)
        {
            if (oldColors != null)
            {
                oldColors.CollectionChanged -= this.Colors_CollectionChanged;
                oldColors.ItemChanged -= this.Colors_ItemChanged;
            }

            if (this.Colors != null)
            {
                this.Colors.CollectionChanged += this.Colors_CollectionChanged;
                this.Colors.ItemChanged += this.Colors_ItemChanged;
            }

            this.RaiseChanged();
        }

        /// <summary>
        /// Adding, removing or reordering range items changes the lookup, so the colorizer reports
        /// a change.
        /// </summary>
        private void Colors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.RaiseChanged();
        }

        private void Colors_ItemChanged(object sender, ItemChangedEventArgs e)
        {
            this.RaiseChanged();
        }
    }
}
