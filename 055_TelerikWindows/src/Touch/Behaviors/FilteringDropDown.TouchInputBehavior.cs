/*
 * Toggles a filtering drop-down on touch tap and first closes whichever drop-down was last opened
 * by touch. That drop-down is kept in a static weak reference shared by every behavior instance,
 * so the static never keeps a removed drop-down alive.
 */
namespace Telerik.Windows.Touch.Behaviors
{
    using System;
    using System.Windows;
    using Telerik.Windows.Controls.GridView;

    internal class FilteringDropDownTouchInputBehavior : TouchInputBehavior
    {
        private static WeakReference previousOpenedDropDown;

        private static FilteringDropDown PreviousOpenedDropDown
        {
            get
            {
                // Once the drop-down has been collected, IsAlive is false and the getter returns
                // null.
                if (previousOpenedDropDown != null && previousOpenedDropDown.IsAlive)
                {
                    return previousOpenedDropDown.Target as FilteringDropDown;
                }

                return null;
            }

            set
            {
                // The WeakReference is created on the first set; later sets only replace its
                // Target.
                if (previousOpenedDropDown == null)
                {
                    previousOpenedDropDown = new WeakReference(value);
                    return;
                }

                previousOpenedDropDown.Target = value;
            }
        }

        private FilteringDropDown FilteringDropDown
        {
            get
            {
                // Null when the behavior is attached to an element that is not a
                // FilteringDropDown.
                return this.Owner as FilteringDropDown;
            }
        }

        public override void TapUp(Point position)
        {
            // Only one drop-down stays open across taps: the last one opened by touch is closed
            // first. When that is this same drop-down, it is left to the toggle below.
            if (FilteringDropDownTouchInputBehavior.PreviousOpenedDropDown != null
                && FilteringDropDownTouchInputBehavior.PreviousOpenedDropDown != this.FilteringDropDown)
            {
                FilteringDropDownTouchInputBehavior.PreviousOpenedDropDown.IsDropDownOpen = false;
            }

            if (this.FilteringDropDown != null)
            {
                this.FilteringDropDown.IsDropDownOpen = !this.FilteringDropDown.IsDropDownOpen;

                // Recorded only when this tap opened it; closing by tap keeps the old reference.
                if (this.FilteringDropDown.IsDropDownOpen)
                {
                    FilteringDropDownTouchInputBehavior.PreviousOpenedDropDown = this.FilteringDropDown;
                }
            }

            // Marked handled even when the owner is not a FilteringDropDown.
            this.Handled = true;
        }
    }
}
