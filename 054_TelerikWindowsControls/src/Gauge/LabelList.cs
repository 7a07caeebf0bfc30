/*
 * Holds the tick labels of a graphic scale and rebuilds them from the scale's tick layout. Update
 * empties the list and creates one label per major tick, optionally skipping the first. It binds
 * each label's font, foreground, format, multiplier, location, offset and language to the scale,
 * so later scale changes flow through, and then sets the label's value. RefreshPosition and
 * RefreshValues walk the existing labels and ask the scale to reposition them or rerun
 * value-change handling, without rebuilding the list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Gauge
{
    /// <exclude />
    internal class LabelList : ObservableCollection<TickLabel>, ITemplatedCollection
    {
        /// <summary>
        /// The item template is read from the scale once, when the list is constructed.
        /// </summary>
        public LabelList(GraphicScale scale)
        {
            this.ItemTemplate = scale.LabelTemplate;
        }

        /// <exclude />
        public DataTemplate ItemTemplate
        {
            get;
            set;
        }

        /// <exclude />
        public DataTemplateSelector ItemTemplateSelector
        {
            get;
            set;
        }

        internal void RefreshPosition(GraphicScale scale)
        {
            foreach (var label in this)
            {
                scale.PositionObject(label);
            }
        }

        internal void RefreshValues()
        {
            foreach (var item in this)
            {
                ScaleObject.OnValueChanged(item);
            }
        }

        internal void Update(GraphicScale scale)
        {
            // Items are removed one at a time rather than cleared, so each removal raises its own
            // Remove notification instead of a Reset.
            while (this.Count > 0)
            {
                this.RemoveAt(0);
            }

            // The loop is inclusive. A MajorTicksCount of 5 gives ticks 0 through 5, which is six
            // labels, or five labels (ticks 1 to 5) when ShowFirstLabel is false.
            for (int currentTick = 0; currentTick <= scale.MajorTicksCount; currentTick++)
            {
                if (currentTick > 0 || scale.ShowFirstLabel)
                {
                    double value = scale.Distribution.GetValueAtTick(scale, currentTick, 0, 0);

                    // Clamps the tick value so no label goes past the scale's end. For example, a
                    // computed 101 on a scale ending at 100 becomes 100.
                    value = Math.Min(scale.EndValue, value);

                    var label = new TickLabel();

                    // The initializing flag stays on while the owner, range group, bindings and
                    // value are applied. It is cleared only once the label is fully set up.
                    ScaleObject.SetIsIntializing(label, true);

                    ScaleObject.SetOwner(label, scale);
                    if (scale.TickRangeGroup != null)
                    {
                        ScaleObject.SetRangeGroup(label, scale.TickRangeGroup);
                    }

                    SetupBinding(label, TickLabel.FontFamilyProperty, scale, "FontFamily");
                    SetupBinding(label, TickLabel.FontSizeProperty, scale, "FontSize");
                    SetupBinding(label, TickLabel.FontStretchProperty, scale, "FontStretch");
                    SetupBinding(label, TickLabel.FontStyleProperty, scale, "FontStyle");
                    SetupBinding(label, TickLabel.FontWeightProperty, scale, "FontWeight");
                    SetupBinding(label, TickLabel.ForegroundProperty, scale, "Foreground");
                    SetupBinding(label, TickLabel.FormatProperty, scale, "LabelFormat");
                    SetupBinding(label, TickLabel.MultiplierProperty, scale, "Multiplier");
                    SetupBinding(label, TickLabel.UseRangeColorProperty, scale, "LabelUseRangeColor");
                    SetupBinding(label, ScaleObject.LocationProperty, scale, "LabelLocation");
                    SetupBinding(label, ScaleObject.OffsetProperty, scale, "LabelOffset");
                    SetupBinding(label, FrameworkElement.LanguageProperty, scale, "Language");

                    // Builds the FormattedValue binding through the label format converter. The
                    // Format and Multiplier bindings above also rebuild it through their change
                    // handler whenever their values change.
                    label.RebindValueProperty();

                    this.Add(label);

                    ScaleObject.SetValue(label, value);

                    var radialScale = scale as RadialScale;

                    // Only a radial scale supplies a label rotation mode, so labels on other scale
                    // types leave RotationModeProperty unbound.
                    if (radialScale != null)
                    {
                        var binding = new Binding();
                        binding.Path = new PropertyPath("LabelRotationMode");
                        binding.Source = radialScale;
                        BindingOperations.SetBinding(label, RadialScale.RotationModeProperty, binding);
                    }

                    ScaleObject.SetIsIntializing(label, false);
                }
            }
        }
        
        /// <summary>
        /// Binds one label property to the named scale property, with the scale as the explicit
        /// source, so the label follows later changes on the scale.
        /// </summary>
        private static void SetupBinding(TickLabel label, DependencyProperty property, GraphicScale scale, string propertyPath)
        {
            var binding = new Binding(propertyPath);
            binding.Source = scale;
            BindingOperations.SetBinding(label, property, binding);
        }
    }
}
