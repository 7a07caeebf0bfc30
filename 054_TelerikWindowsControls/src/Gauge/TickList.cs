/*
 * Builds and maintains the tick marks of a gauge scale as an observable collection that also
 * carries the item template and template selector used to render them. Update empties the list and
 * regenerates major, middle and minor ticks from the scale's tick counts and its distribution.
 * AddTick creates each TickMark, attaches it to the scale, binds its appearance to the scale's
 * per-type properties by name, and assigns its value last. RefreshPosition and RefreshValues act
 * on the existing ticks without rebuilding them, so they are enough only while the tick counts and
 * range stay the same.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents a scale type element that consists of a collection of <see cref="T:Telerik.Windows.Controls.Gauge.TickMark" />.
    /// </summary>
    internal class TickList : ObservableCollection<TickMark>, ITemplatedCollection {
        /// <summary>
        /// Represents settings needed for initializing and creating a <see cref="T:Telerik.Windows.Controls.Gauge.TickMark" />.
        /// </summary>
        private class TickParams {
            /// <summary>
            /// Each string is the name of a property on the scale and is used as a binding path in
            /// SetupBinding.
            /// </summary>
            public string Background { get; set; }
            public string Location { get; set; }
            public string Offset { get; set; }
            public string RelativeHeight { get; set; }
            public string RelativeWidth { get; set; }
            public string Stroke { get; set; }
            public string StrokeThickness { get; set; }
            public string UseRangeColor { get; set; }
        }

        #region Constructor

        public TickList(GraphicScale scale) {
            // The selector reads the major, middle or minor template from this same scale
            // according to each tick's Type.
            this.ItemTemplateSelector = new TickTemplateSelector(scale);           
        }

        #endregion

        #region ITemplatedCollection Members

        /// <summary>
        /// Gets or sets the <see cref="T:System.Windows.DataTemplate" /> assigned as item template.
        /// </summary>
        public DataTemplate ItemTemplate {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.Windows.Controls.DataTemplateSelector" /> assigned as item template selector.
        /// </summary>
        public DataTemplateSelector ItemTemplateSelector {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Redetermines the position of all the <see cref="T:Telerik.Windows.Controls.Gauge.TickMark" /> items.
        /// </summary>
        internal void RefreshPosition(GraphicScale scale) {
            // Repositions the ticks already in the list; it adds and removes none.
            foreach (TickMark tickMark in this) {
                scale.PositionObject(tickMark);
            }
        }

        /// <summary>
        /// Redetermines the value of all the <see cref="T:Telerik.Windows.Controls.Gauge.TickMark" /> items.
        /// </summary>
        internal void RefreshValues() {
            foreach (TickMark tickMark in this) {
                // Re-applies value handling to each existing tick; call Update instead when the
                // counts or range of the scale change.
                ScaleObject.OnValueChanged(tickMark);
            }
        }

        /// <summary>
        /// Updates the contents of the <see cref="T:Telerik.Windows.Controls.Gauge.TickMark" /> items.
        /// </summary>
        internal void Update(GraphicScale scale) {

            // Items are removed one at a time from the front, so each removal raises its own
            // collection change notification.
            while (this.Count > 0) {
                this.RemoveAt(0);
            }

            int majorTicksCount = scale.MajorTicksCount;

            double tickValue;

            // The bound is inclusive, so a MajorTicksCount of 4 yields up to five major ticks; the
            // one at index 0 is skipped when ShowFirstLabel is false.
            for (int i = 0; i <= majorTicksCount; i++) {
                if (i > 0 || scale.ShowFirstLabel) {
					tickValue = scale.Distribution.GetValueAtTick(scale, i, 0, 0);
					// Clamping keeps a major tick whose computed value lies past EndValue from
					// being placed beyond the end of the scale.
					tickValue = Math.Min(scale.EndValue, tickValue);
                    this.AddTick(scale, TickType.Major, tickValue);
                }
                // Intermediate ticks follow every major tick except the last one while
                // ShowLastLabel is true; otherwise those after the last one are filtered by the
                // EndValue checks below.
                if (i < majorTicksCount || !scale.ShowLastLabel) {
                    for (int j = 1; j <= scale.MiddleTicks; j++) {
                        // k runs from 1 while below MinorTicks, so MinorTicks of 5 gives four
                        // minor ticks per segment and 0 or 1 gives none. With MiddleTicks 2 and
                        // MinorTicks 5, each major interval gets four minors in segment 0, one
                        // middle tick, then four minors in segment 1: eight minors and one middle.
                        for (int k = 1; k < scale.MinorTicks; k++) {
							tickValue = scale.Distribution.GetValueAtTick(scale, i, j - 1, k);
							if (tickValue < scale.EndValue) {
								this.AddTick(scale, TickType.Minor, tickValue);
							}
                        }
                        // The last segment ends at the next major tick, so no middle tick is added
                        // after it.
                        if (j < scale.MiddleTicks) {
							tickValue = scale.Distribution.GetValueAtTick(scale, i, j, 0);
							if (tickValue < scale.EndValue) {
								this.AddTick(scale, TickType.Middle, tickValue);
							}
                        }                        
                    }
                }                
            }
        }

        /// <summary>
        /// Maps a tick type to the names of the scale properties its tick is bound to.
        /// </summary>
        private static TickParams GetParameters(TickType type) {
            switch (type) {
                case TickType.Major:
                    return new TickParams{
                        Background = "MajorTickBackground",
                        Location = "MajorTickLocation",
                        Offset = "MajorTickOffset",
                        RelativeHeight = "MajorTickRelativeHeight",
                        RelativeWidth = "MajorTickRelativeWidth",
                        Stroke = "MajorTickStroke",
                        StrokeThickness = "MajorTickStrokeThickness",
                        UseRangeColor = "MajorTickUseRangeColor"
                    };
                case TickType.Middle:
                    return new TickParams {
                        Background = "MiddleTickBackground",
                        Location = "MiddleTickLocation",
                        Offset = "MiddleTickOffset",
                        RelativeHeight = "MiddleTickRelativeHeight",
                        RelativeWidth = "MiddleTickRelativeWidth",
                        Stroke = "MiddleTickStroke",
                        StrokeThickness = "MiddleTickStrokeThickness",
                        UseRangeColor = "MiddleTickUseRangeColor"
                    };
                case TickType.Minor:
                    return new TickParams {
                        Background = "MinorTickBackground",
                        Location = "MinorTickLocation",
                        Offset = "MinorTickOffset",
                        RelativeHeight = "MinorTickRelativeHeight",
                        RelativeWidth = "MinorTickRelativeWidth",
                        Stroke = "MinorTickStroke",
                        StrokeThickness = "MinorTickStrokeThickness",
                        UseRangeColor = "MinorTickUseRangeColor"
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// The binding reads the named property from the scale, so later changes to that scale
        /// property reach every tick of that type.
        /// </summary>
        private static void SetupBinding(TickMark tick, DependencyProperty property, GraphicScale scale, string propertyPath) {
            System.Windows.Data.Binding binding = new System.Windows.Data.Binding(propertyPath);
            binding.Source = scale;
            System.Windows.Data.BindingOperations.SetBinding(tick, property, binding);
        }

        /// <summary>
        /// The tick stays flagged as initializing while its owner, range group, bindings and
        /// rotation are set, and the flag is cleared only after the value is assigned.
        /// </summary>
        private void AddTick(GraphicScale scale, TickType type, double tickValue) {

            TickParams tickParams = GetParameters(type);

            TickMark tick = new TickMark() { Type = type };
            ScaleObject.SetIsIntializing(tick, true);
            ScaleObject.SetOwner(tick, scale);
            if (scale.TickRangeGroup != null) {
                ScaleObject.SetRangeGroup(tick, scale.TickRangeGroup);
            }

            this.Add(tick);
           
            SetupBinding(tick, TickMark.BackgroundProperty, scale, tickParams.Background);
            SetupBinding(tick, TickMark.StrokeProperty, scale, tickParams.Stroke);
            SetupBinding(tick, TickMark.StrokeThicknessProperty, scale, tickParams.StrokeThickness);
            SetupBinding(tick, TickMark.UseRangeColorProperty, scale, tickParams.UseRangeColor);
            SetupBinding(tick, ScaleObject.LocationProperty, scale, tickParams.Location);
            SetupBinding(tick, ScaleObject.OffsetProperty, scale, tickParams.Offset);
            SetupBinding(tick, ScaleObject.RelativeHeightProperty, scale, tickParams.RelativeHeight);
            SetupBinding(tick, ScaleObject.RelativeWidthProperty, scale, tickParams.RelativeWidth);

            // Special cases for tick properties
            RadialScale radialScale = scale as RadialScale;
            // Radial ticks get automatic rotation; linear ticks get RotateForVertical set to
            // false; other scale types get neither setting.
            if (radialScale != null)
            {
                RadialScale.SetRotationMode(tick, RotationMode.Automatic);
            }
            else
            {
	            LinearScale linearScale = scale as LinearScale;
	            if (linearScale != null)
	            {
	                LinearScale.SetRotateForVertical(tick, false);
	            }
			}

			// The value is set after all bindings and rotation settings are in place.
			ScaleObject.SetValue(tick, tickValue);
            ScaleObject.SetIsIntializing(tick, false);
        }
    }
}
