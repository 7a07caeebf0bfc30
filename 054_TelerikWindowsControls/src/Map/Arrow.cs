/*
 * Draws a directional arrow whose template supplies two RotateTransform parts. OnApplyTemplate
 * turns both parts to the same angle according to Direction. The Direction property has no change
 * callback, so it is read only when a template is applied. A template may leave out either part,
 * and that part is then simply not rotated.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a visual element that provides an easy-to-use UI to represent an arrow.
    /// </summary>
    [TemplatePart(Name = OuterArrowTransformPartName, Type = typeof(RotateTransform))]
    [TemplatePart(Name = InnerArrowTransformPartName, Type = typeof(RotateTransform))]
    public class Arrow : Control
    {
        /// <summary>
        /// Identifies the <see cref="Direction"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof(ArrowDirection), typeof(Arrow),
            new PropertyMetadata());

        /// <summary>
        /// These names must match the x:Name values of the RotateTransform elements in the control
        /// template; the TemplatePart attributes above declare the same two names.
        /// </summary>
        private const string OuterArrowTransformPartName = "PART_OuterArrowTransform";

        private const string InnerArrowTransformPartName = "PART_InnerArrowTransform";

        /// <summary>
        /// Initializes a new instance of the <see cref="Arrow"/> class.
        /// </summary>
        [Description("Initializes a new instance of the Arrow class.")]
        public Arrow()
        {
            // Points the control at the Arrow style, so the RotateTransform parts come from that
            // default template unless a custom template is supplied.
            this.DefaultStyleKey = typeof(Arrow);
        }
        
        /// <summary>
        /// Gets or sets the arrow direction.
        /// </summary>
        [Description("Gets or sets the arrow direction.")]
        public ArrowDirection Direction
        {
            get
            {
                return (ArrowDirection)this.GetValue(DirectionProperty);
            }
            set
            {
                this.SetValue(DirectionProperty, value);
            }
        }

        /// <summary>
        /// Each read calls GetTemplateChild again rather than caching the result. It returns null
        /// when the part is missing or is not a RotateTransform.
        /// </summary>
        private RotateTransform OuterArrowTransform
        {
            get
            {
                return this.GetTemplateChild(OuterArrowTransformPartName) as RotateTransform;
            }
        }

        private RotateTransform InnerArrowTransform
        {
            get
            {
                return this.GetTemplateChild(InnerArrowTransformPartName) as RotateTransform;
            }
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="Button"/> when a new template is applied.
        /// </summary>
        [Description("Builds the visual tree for the System.Windows.Controls.Button when a new template is applied.")]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Angles are measured from the Down orientation. RotateTransform turns clockwise, so
            // 90 turns a downward arrow to point left, 180 turns it up, and 270 turns it right.
            switch (this.Direction)
            {
                case ArrowDirection.Left:
                    // Both parts are null-checked one at a time, so a template that defines only
                    // one of them still has that one rotated.
                    if (this.OuterArrowTransform != null)
                    {
                        this.OuterArrowTransform.Angle = 90;
                    }
                    if (this.InnerArrowTransform != null)
                    {
                        this.InnerArrowTransform.Angle = 90;
                    }
                    break;
                case ArrowDirection.Up:
                    if (this.OuterArrowTransform != null)
                    {
                        this.OuterArrowTransform.Angle = 180;
                    }
                    if (this.InnerArrowTransform != null)
                    {
                        this.InnerArrowTransform.Angle = 180;
                    }
                    break;
                case ArrowDirection.Right:
                    if (this.OuterArrowTransform != null)
                    {
                        this.OuterArrowTransform.Angle = 270;
                    }
                    if (this.InnerArrowTransform != null)
                    {
                        this.InnerArrowTransform.Angle = 270;
                    }
                    break;
                // Down and any value not listed leave both transforms at whatever angle the
                // template gives them.
                case ArrowDirection.Down:
                default:
                    break;
            }
        }
    }
}
