using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Data.DataPager
{
    /// <summary>
    /// A control that is presenting <see cref="RadDataPager"/>.
    /// </summary>
    public class DataPagerPresenter : Control, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="AutoEllipsisMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoEllipsisModeProperty =
            DependencyProperty.Register("AutoEllipsisMode", typeof(AutoEllipsisModes), typeof(DataPagerPresenter), new PropertyMetadata(AutoEllipsisModes.Both));

        /// <summary>
        /// Created on first access through PagerControlsVisibility and kept in step with
        /// DisplayMode.
        /// </summary>
        private PagerControlsVisibilityModel pagerControlsVisibility;

        /// <summary>
        /// Identifies the <see cref="DataPagerPresenter.DisplayMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode", typeof(PagerDisplayModes), typeof(DataPagerPresenter), new PropertyMetadata(PagerDisplayModes.FirstLastPreviousNext, OnDisplayModeChanged));

        /// <summary>
        /// Identifies the <see cref="DataPagerPresenter.NumericButtonCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NumericButtonCountProperty =
            DependencyProperty.Register("NumericButtonCount", typeof(int), typeof(DataPagerPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="NumericButtonStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NumericButtonStyleProperty =
            DependencyProperty.Register("NumericButtonStyle", typeof(Style), typeof(DataPagerPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="PageIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty =
            DependencyProperty.Register("PageIndex", typeof(int), typeof(DataPagerPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="PageCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int), typeof(DataPagerPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="PageSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register("PageSize", typeof(int), typeof(DataPagerPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ItemCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemCountProperty =
            DependencyProperty.Register("ItemCount", typeof(int), typeof(DataPagerPresenter), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPagerPresenter"/> class.
        /// </summary>
        public DataPagerPresenter()
        {
        }

        static DataPagerPresenter()
        {
            // Framework default style key. OnInitialized sets the StyleManager key afterwards.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DataPagerPresenter), new FrameworkPropertyMetadata(typeof(DataPagerPresenter)));
        }

        /// <summary>
        /// Called when the <see cref="DataPagerPresenter"/> is initialized.
        /// </summary>
        /// <param name="e">The event data for the event.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            // Applied after base initialization so the theme-aware style key takes effect.
            StyleManager.SetDefaultStyleKey(this, typeof(DataPagerPresenter));
        }

        /// <summary>
        /// Gets or sets a value indicating what the dynamic ellipsis behavior will be.
        /// </summary>
        public AutoEllipsisModes AutoEllipsisMode
        {
            get { return (AutoEllipsisModes)this.GetValue(AutoEllipsisModeProperty); }
            set { this.SetValue(AutoEllipsisModeProperty, value); }
        }

        /// <summary>
        /// Gets the collection of <see cref="T:PagerControlVisibility"/> objects controlling the state of all controls.
        /// </summary>
        public PagerControlsVisibilityModel PagerControlsVisibility
        {
            get
            {
                // When created, the model takes the current DisplayMode. Later changes reach it
                // through OnDisplayModeChanged.
                if (this.pagerControlsVisibility == null)
                {
                    this.pagerControlsVisibility = new PagerControlsVisibilityModel();
                    // Without this line a model created after DisplayMode was set would keep its
                    // own default mode.
                    this.pagerControlsVisibility.DisplayMode = this.DisplayMode;
                }

                return this.pagerControlsVisibility;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates which buttons are displayed.
        /// <see cref="DataPagerPresenter.DisplayModeProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// <see cref="T:PagerDisplayModes"/> value.
        /// </value>
        public PagerDisplayModes DisplayMode
        {
            get { return (PagerDisplayModes)this.GetValue(DataPagerPresenter.DisplayModeProperty); }
            set { this.SetValue(DataPagerPresenter.DisplayModeProperty, value); }
        }

        /// <summary>
        /// Reading PagerControlsVisibility here creates the model if it does not exist yet, so the
        /// new mode is never lost.
        /// </summary>
        private static void OnDisplayModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((DataPagerPresenter)sender).PagerControlsVisibility.DisplayMode = (PagerDisplayModes)args.NewValue;
        }

        /// <summary>
        /// Gets or sets the maximum number of numeric buttons that can be displayed at one time.
        /// <see cref="DataPagerPresenter.NumericButtonCountProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// Numeric value representing the maximum number of numeric buttons.
        /// </value>
        public int NumericButtonCount
        {
            get { return (int)this.GetValue(DataPagerPresenter.NumericButtonCountProperty); }
            set { this.SetValue(DataPagerPresenter.NumericButtonCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the button style for the Numeric button items.
        /// <see cref="DataPagerPresenter.NumericButtonStyleProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// The button style for the Numeric buttons.
        /// </value>
        public Style NumericButtonStyle
        {
            get { return (Style)this.GetValue(DataPagerPresenter.NumericButtonStyleProperty); }
            set { this.SetValue(DataPagerPresenter.NumericButtonStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the index of the currently displayed page.
        /// <see cref="DataPagerPresenter.PageIndexProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// A numeric value representing the index of the currently displayed page.
        /// </value>
        public int PageIndex
        {
            get { return (int)this.GetValue(DataPagerPresenter.PageIndexProperty); }
            set { this.SetValue(DataPagerPresenter.PageIndexProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of pages to display.
        /// <see cref="DataPagerPresenter.PageCountProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// A numeric value representing the number of pages to display.
        /// </value>
        public int PageCount
        {
            get { return (int)this.GetValue(DataPagerPresenter.PageCountProperty); }
            set { this.SetValue(DataPagerPresenter.PageCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of items to display on a page.
        /// <see cref="DataPagerPresenter.PageSizeProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// A numeric value representing number of items to display on a page.
        /// </value>
        public int PageSize
        {
            get { return (int)this.GetValue(DataPagerPresenter.PageSizeProperty); }
            set { this.SetValue(DataPagerPresenter.PageSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the total number of items.
        /// <see cref="DataPagerPresenter.ItemCountProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// A numeric value representing the total number of items on all pages.
        /// </value>
        public int ItemCount
        {
            get { return (int)this.GetValue(DataPagerPresenter.ItemCountProperty); }
            set { this.SetValue(DataPagerPresenter.ItemCountProperty, value); }
        }

        /// <summary>
        /// Resets the theme.
        /// </summary>
        public void ResetTheme()
        {
            // Applies the StyleManager default key again so the current theme is reloaded.
            StyleManager.SetDefaultStyleKey(this, typeof(DataPagerPresenter));
        }
    }
}
