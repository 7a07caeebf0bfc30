using System;
using System.Windows;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Represents the base for the bullet graph tick labels.
    /// </summary>
    [global::System.Windows.TemplatePart(Name = "PART_Tick", Type = typeof(global::System.Windows.Controls.Grid))]
    public abstract class LabelTickBase : global::System.Windows.Controls.Control
    {
        /// <summary>
        /// Identifies the <see cref="TickBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TickBrushProperty =
            DependencyProperty.Register("TickBrush", typeof(global::System.Windows.Media.Brush), typeof(LabelTickBase), new PropertyMetadata());

        /// <summary>
        /// Cached once found; cleared whenever a new template is applied.
        /// </summary>
        private FrameworkElement tick;
        private double tickThickness;

        /// <summary>
        /// Gets or sets the TickBrush
        /// </summary>
        /// <value>
        /// The tick brush.
        /// </value>
        [System.ComponentModel.Description("Gets or sets the TickBrush")]
        public global::System.Windows.Media.Brush TickBrush
        {
            get { return (global::System.Windows.Media.Brush)this.GetValue(TickBrushProperty); }
            set { this.SetValue(TickBrushProperty, value); }
        }

        /// <summary>
        /// Gets the thickness of the tick template part, or null when the template has no tick part.
        /// </summary>
        internal double? TickThickness
        {
            get
            {
                // The part is looked up once per template; while it is missing, each call tries
                // again and returns null.
                if (this.tick == null)
                {
                    this.tick = this.GetTemplateChild("PART_Tick") as FrameworkElement;
                    if (this.tick != null)
                    {
                        // The thickness is taken from the part's desired size at that moment and
                        // is not refreshed when layout changes.
                        this.tickThickness = this.GetTickThicknessOverride(this.tick.DesiredSize);
                    }
                    else
                    {
                        return null;
                    }
                }

                return this.tickThickness;
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Cleared before the base call so a new template never uses the old tick or its
            // thickness.
            this.tick = null;
            this.tickThickness = double.NaN;
            base.OnApplyTemplate();
        }

        internal virtual double GetTickThicknessOverride(Size size)
        {
            // The thinner side counts as thickness: a 1 by 8 tick gives 1 whether it lies flat or
            // stands up.
            return Math.Min(size.Width, size.Height);
        }
    }
}
