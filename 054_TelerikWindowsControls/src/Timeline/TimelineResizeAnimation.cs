using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Linq;
using System;
using System.ComponentModel;
using Telerik.Windows.Controls.Animation;

namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Represents an animation that can be used to expand/collapse an element on its height.
    /// </summary>
    public class TimelineResizeAnimation : RadAnimation
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name of the element that should be animated.
        /// </summary>
        /// <value>The name of the element in the same template to animate.</value>
        [Description("Gets or sets the name of the element that should be animated.")]
        public string TargetElementName { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Creates the storyboard for this instance.
        /// </summary>
        public override Storyboard CreateAnimation(FrameworkElement control)
        {
            // The target is looked up by name in the control's template; if it is not found, no
            // storyboard is created.
            FrameworkElement target = FindTarget(control, this.TargetElementName);
            if (target == null)
            {
                return null;
            }

		    // The height keyframes are placeholders; UpdateAnimation fills in the real heights and
		    // duration before the storyboard is played.
		    return AnimationExtensions
			    .Animate(AnimationExtensions.Create(), target)
				    .Height(0, 0, 0, 0)
                        .Instance;
        }

        /// <summary>
        /// Animates the specified control.
        /// </summary>
        public override void UpdateAnimation(FrameworkElement control, Storyboard storyboard, params object[] args)
        {
            // The single argument must be a double array holding the start height and the end
            // height, in that order.
            if(args.Length != 1)
            {
                throw new InvalidOperationException("Params should contain the original and destination height");
            }

            FrameworkElement target = FindTarget(control, this.TargetElementName);
            double[] heights = (double[])args[0];
            double from = heights[0];
            double end = heights[1];
            // Equal heights need no animation, so the storyboard keeps its zero-length keyframes.
            if (from != end)
            {
                // The duration grows with the larger of the two heights, so expanding and
                // collapsing the same element take the same time.
                double duration = RadAnimation.GetDurationSecondsForLength(Math.Max(from, end));

                AnimationExtensions
                    .Animate(AnimationExtensions.Update(storyboard), target)
                        .Height(0, from, duration, end)
                                .Easings(Easings.SlideDown1);

                // After the animation ends the height is set back to NaN, which means auto, so the
                // element can again size to its content instead of staying at the animated value.
                AnimationManager.AddCallback(storyboard, () =>
                {
                    target.Height = double.NaN;
                });
            }

            base.UpdateAnimation(control, storyboard);
        }

        #endregion
    }
}
