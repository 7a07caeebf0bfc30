using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represent an element that lets the row groups to incfentation according to their indentation levels.
    /// </summary>
    public class IndentPresenter : ItemsControl
    {        
        /// <summary>
        /// The level sets how many items the presenter holds, one indent item per level. It starts
        /// at 0.
        /// </summary>
        public static readonly DependencyProperty IndentLevelProperty = DependencyProperty.Register("IndentLevel", typeof(int), typeof(IndentPresenter), new PropertyMetadata(0, OnIndentLevelChange));
        
        /// <summary>
        /// Initializes a new instance of the <see cref="IndentPresenter"/> class.
        /// </summary>
        public IndentPresenter() : base()
        {
            this.IsTabStop = false;
        }

        static IndentPresenter()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IndentPresenter), new FrameworkPropertyMetadata(typeof(IndentPresenter)));
        }

        /// <summary>
        /// Invoked when the presenter is initialized.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
			base.OnInitialized(e);
            // Sets the style key after base initialization so that StyleManager theming applies to
            // this control.
            StyleManager.SetDefaultStyleKey(this, typeof(IndentPresenter));
        }
                
		/// <summary>
		/// Gets or sets the indent level.
		/// </summary>
		/// <value>The indent level.</value>
        public int IndentLevel
        {
            get { return (int)this.GetValue(IndentLevelProperty); }
            set { this.SetValue(IndentLevelProperty, value); }
        }

        private static void OnIndentLevelChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IndentPresenter presenter = d as IndentPresenter;
            if (presenter != null)
            {
                // One placeholder item per level: a level of 3 gives three indent items. A
                // negative level throws here.
                presenter.ItemsSource = new int[(int)e.NewValue];
            }
        }
    }
}
