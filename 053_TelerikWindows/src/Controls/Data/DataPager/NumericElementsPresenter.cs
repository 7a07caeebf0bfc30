/*
 * Hosts the list of numeric page buttons for a pager and rebuilds that list whenever the page
 * index, page count, button count or ellipsis mode changes. A single PagesViewModel, created
 * lazily and set as the DataContext in the constructor, holds the generated PageViewModel items.
 * The dependency property callbacks call PopulatePages on it with the presenter's current values.
 * A mouse-up handler that also receives handled events rebuilds the list when the user clicks a
 * page button that is not the current page, so the checked state keeps following PageIndex rather
 * than the click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.Data.DataPager;

namespace Telerik.Windows.Controls.Data.DataPager
{
    /// <summary>
    /// Represents a control that presents numeric page elements generated according to the <see cref="NumericElementsPresenter.AutoEllipsisMode"/>.
    /// </summary>
    public class NumericElementsPresenter : Control, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="AutoEllipsisMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoEllipsisModeProperty;
        /// <summary>
        /// Identifies the <see cref="NumericButtonStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NumericButtonStyleProperty;
        /// <summary>
        /// Identifies the <see cref="NumericButtonCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NumericButtonCountProperty;
        /// <summary>
        /// Identifies the <see cref="PageIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageIndexProperty;
        /// <summary>
        /// Identifies the <see cref="PageCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PageCountProperty;

        /// <summary>
        /// Created on first access of PagesViewModel and kept afterwards. Each rebuild clears and
        /// refills its Pages collection in place rather than replacing it, so bindings through the
        /// DataContext stay attached.
        /// </summary>
        private PagesViewModel pagesViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericElementsPresenter"/> class.
        /// </summary>
        public NumericElementsPresenter()
        {
            // At this point the dependency properties still hold their type defaults, so the first
            // list is built from a button count, page index and page count of 0. It is rebuilt as
            // soon as any of those values is set.
            this.DataContext = this.PagesViewModel;
            // The final true makes the handler run even after the RadioButton has marked the
            // mouse-up as handled.
            this.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnButtonPressed), true);
        }

        private static void OnButtonPressed(object sender, MouseButtonEventArgs args)
        {
            NumericElementsPresenter pagesPresenter = sender as NumericElementsPresenter;
            // Looks for the RadioButton that contains the clicked element; if none is found, the
            // click is ignored.
            RadioButton radioButton = ((UIElement)args.OriginalSource).ParentOfType<RadioButton>();
            if ((pagesPresenter != null) && (radioButton != null))
            {
                SyncRadioButtonStateWithPagerState(pagesPresenter, radioButton);
            }
        }

        private static void SyncRadioButtonStateWithPagerState(NumericElementsPresenter pagesPresenter, RadioButton radioButton)
        {
            // The DataContext is expected to be a PageViewModel. When the clicked page is not the
            // current one, the items are rebuilt from the current PageIndex, so IsCurrent again
            // marks only the current page.
            if (!((PageViewModel)radioButton.DataContext).IsCurrent)
            {
                PopulatePages(pagesPresenter);
            }
        }

        static NumericElementsPresenter()
        {
            // Changes to these four properties all call PopulatePages.
            AutoEllipsisModeProperty = DependencyProperty.Register("AutoEllipsisMode", typeof(AutoEllipsisModes), typeof(NumericElementsPresenter), new PropertyMetadata(PagesRelatedDependencyPropertyChanged));
            // There is no change callback for the style, so a new style is picked up only at the
            // next repopulation.
            NumericButtonStyleProperty = DependencyProperty.Register("NumericButtonStyle", typeof(Style), typeof(NumericElementsPresenter), new PropertyMetadata(null));
            NumericButtonCountProperty = DependencyProperty.Register("NumericButtonCount", typeof(int), typeof(NumericElementsPresenter), new PropertyMetadata(PagesRelatedDependencyPropertyChanged));
            PageIndexProperty = DependencyProperty.Register("PageIndex", typeof(int), typeof(NumericElementsPresenter), new PropertyMetadata(PagesRelatedDependencyPropertyChanged));
            PageCountProperty = DependencyProperty.Register("PageCount", typeof(int), typeof(NumericElementsPresenter), new PropertyMetadata(PagesRelatedDependencyPropertyChanged));

            // Points the default style lookup at this type's own style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericElementsPresenter), new FrameworkPropertyMetadata(typeof(NumericElementsPresenter)));
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // Sets the default style key through StyleManager once the element is initialized;
            // ResetTheme repeats the same call.
            StyleManager.SetDefaultStyleKey(this, typeof(NumericElementsPresenter));
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value that indicates the position of the ellipsis if there are elements not currently displayed.
        /// </summary>
        public AutoEllipsisModes AutoEllipsisMode
        {
            get
            {
                return (AutoEllipsisModes)this.GetValue(AutoEllipsisModeProperty);
            }
            set
            {
                this.SetValue(AutoEllipsisModeProperty, value);
            }
        }

        public Style NumericButtonStyle
        {
            get
            {
                return (Style)this.GetValue(NumericButtonStyleProperty);
            }
            set
            {
                this.SetValue(NumericButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the number of presented numbers plus Ellipsis if such exists.
        /// </summary>
        public int NumericButtonCount
        {
            get
            {
                return (int)this.GetValue(NumericButtonCountProperty);
            }
            set
            {
                this.SetValue(NumericButtonCountProperty, value);
            }
        }
        #endregion

        private static void PagesRelatedDependencyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            NumericElementsPresenter pagesPresenter = (NumericElementsPresenter)sender;
            PopulatePages(pagesPresenter);
        }

        /// <summary>
        /// Gets or sets the zero-based index of the currently displayed page.
        /// </summary>
        public int PageIndex
        {
            get
            {
                return (int)this.GetValue(PageIndexProperty);
            }
            set
            {
                this.SetValue(PageIndexProperty, value);
            }
        }

        public int PageCount
        {
            get
            {
                return (int)this.GetValue(PageCountProperty);
            }
            set
            {
                this.SetValue(PageCountProperty, value);
            }
        }

        public PagesViewModel PagesViewModel
        {
            get
            {
                if (this.pagesViewModel == null)
                {
                    // The first access builds the items from whatever values the properties hold
                    // at that moment.
                    this.pagesViewModel = new PagesViewModel(this.NumericButtonCount, this.PageIndex, this.PageCount, this.AutoEllipsisMode, this.NumericButtonStyle);
                }

                return this.pagesViewModel;
            }
        }

        private static void PopulatePages(NumericElementsPresenter pagesPresenter)
        {
            // Reads all five settings afresh from the presenter, so a rebuild triggered by one
            // property uses the current values of the others.
            pagesPresenter.PagesViewModel.PopulatePages(pagesPresenter.NumericButtonCount, pagesPresenter.PageIndex, pagesPresenter.PageCount, pagesPresenter.AutoEllipsisMode, pagesPresenter.NumericButtonStyle);
        }

        public void ResetTheme()
        {
            StyleManager.SetDefaultStyleKey(this, typeof(NumericElementsPresenter));
        }
    }
}
