/*
 * Turns a combination of pager display-mode flags into one Visibility value per pager part, ready
 * for binding. Setting DisplayMode to a different value recomputes all six visibilities. Each
 * visibility setter raises a change notification through the base class only when its value
 * actually changes, so switching modes notifies just the parts that appear or disappear.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Data.DataPager
{
    public class PagerControlsVisibilityModel : ViewModelBase
    {
        /// <summary>
        /// Starts at the enum's zero value. Because the setter ignores an unchanged value,
        /// assigning that same value does not run UpdateVisibilityProperties, and all six
        /// visibilities keep their default of Visible.
        /// </summary>
        private PagerDisplayModes displayMode;
        private Visibility moveToFirstPageControlVisibility;
        private Visibility numericElementsControlVisibility;
        private Visibility moveToPreviousPageControlVisibility;
        private Visibility moveToNextPageControlVisibility;
        private Visibility moveToLastPageControlVisibility;
        private Visibility textControlVisibility;

        public PagerDisplayModes DisplayMode
        {
            get
            {
                return this.displayMode;
            }
            set
            {
                if (this.displayMode != value)
                {
                    // The field is stored before recomputing because GetVisibility reads
                    // DisplayMode.
                    this.displayMode = value;
                    this.UpdateVisibilityProperties();
                }
            }
        }

        /// <summary>
        /// Each visibility can also be set directly, but the next change of DisplayMode overwrites
        /// it.
        /// </summary>
        public Visibility MoveToFirstPageControlVisibility
        {
            get
            {
                return this.moveToFirstPageControlVisibility;
            }
            set
            {
                if (this.moveToFirstPageControlVisibility != value)
                {
                    this.moveToFirstPageControlVisibility = value;
                    this.OnPropertyChanged("MoveToFirstPageControlVisibility");
                }
            }
        }

        public Visibility NumericElementsControlVisibility
        {
            get
            {
                return this.numericElementsControlVisibility;
            }
            set
            {
                if (this.numericElementsControlVisibility != value)
                {
                    this.numericElementsControlVisibility = value;
                    this.OnPropertyChanged("NumericElementsControlVisibility");
                }
            }
        }

        public Visibility MoveToPreviousPageControlVisibility
        {
            get
            {
                return this.moveToPreviousPageControlVisibility;
            }
            set
            {
                if (this.moveToPreviousPageControlVisibility != value)
                {
                    this.moveToPreviousPageControlVisibility = value;
                    this.OnPropertyChanged("MoveToPreviousPageControlVisibility");
                }
            }
        }

        public Visibility MoveToNextPageControlVisibility
        {
            get
            {
                return this.moveToNextPageControlVisibility;
            }
            set
            {
                if (this.moveToNextPageControlVisibility != value)
                {
                    this.moveToNextPageControlVisibility = value;
                    this.OnPropertyChanged("MoveToNextPageControlVisibility");
                }
            }
        }

        public Visibility MoveToLastPageControlVisibility
        {
            get
            {
                return this.moveToLastPageControlVisibility;
            }
            set
            {
                if (this.moveToLastPageControlVisibility != value)
                {
                    this.moveToLastPageControlVisibility = value;
                    this.OnPropertyChanged("MoveToLastPageControlVisibility");
                }
            }
        }

        public Visibility TextControlVisibility
        {
            get
            {
                return this.textControlVisibility;
            }
            set
            {
                if (this.textControlVisibility != value)
                {
                    this.textControlVisibility = value;
                    this.OnPropertyChanged("TextControlVisibility");
                }
            }
        }

        /// <summary>
        /// Each part is checked against its own flag independently, so any mix of flags shows
        /// exactly the matching parts.
        /// </summary>
        private void UpdateVisibilityProperties()
        {
            this.MoveToFirstPageControlVisibility = this.GetVisibility(PagerDisplayModes.First);
            this.MoveToLastPageControlVisibility = this.GetVisibility(PagerDisplayModes.Last);
            this.NumericElementsControlVisibility = this.GetVisibility(PagerDisplayModes.Numeric);
            this.MoveToNextPageControlVisibility = this.GetVisibility(PagerDisplayModes.Next);
            this.MoveToPreviousPageControlVisibility = this.GetVisibility(PagerDisplayModes.Previous);
            this.TextControlVisibility = this.GetVisibility(PagerDisplayModes.Text);
        }

        private Visibility GetVisibility(PagerDisplayModes modeToTest)
        {
            // Visible only when every bit of the tested flag is also set in DisplayMode. For
            // example, with DisplayMode set to First combined with Next, testing Next gives
            // Visible and testing Last gives Collapsed.
            if ((modeToTest & this.DisplayMode) == modeToTest)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }
    }
}
