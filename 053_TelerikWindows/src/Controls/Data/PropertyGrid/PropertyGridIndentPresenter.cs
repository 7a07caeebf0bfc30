using System;
using Telerik.Windows.Automation.Peers;
using System.Collections;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a control that holds a collection of <see cref="PropertyGridIndentCell"/>, representing the indent level for a particular <see cref="PropertyDefinition"/>.
    /// </summary>
	public class PropertyGridIndentPresenter : ItemsControl
	{
		/// <summary>
		/// Identifies the <see cref="P:PropertyGridIndentPresenter.IndentLevel" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty IndentLevelProperty = DependencyProperty.Register("IndentLevel", typeof(int), typeof(PropertyGridIndentPresenter), new PropertyMetadata(0, new PropertyChangedCallback(PropertyGridIndentPresenter.OnIndentLevelChange)));

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridIndentPresenter" /> class.
        /// </summary>
        public PropertyGridIndentPresenter()
        {
            // The indent strip is not a focus target when the user tabs.
            this.IsTabStop = false;
        }

        /// <summary>
        /// Gets or sets the indent level for this <see cref="PropertyGridIndentPresenter"/>.
        /// </summary>
        /// <value>The indent level for this <see cref="PropertyGridIndentPresenter"/>.</value>
		public int IndentLevel
		{
			get
			{
				return (int)this.GetValue(PropertyGridIndentPresenter.IndentLevelProperty);
			}
			set
			{
				this.SetValue(PropertyGridIndentPresenter.IndentLevelProperty, value);
			}
		}

        /// <summary>
        /// Called when <see cref="IndentLevelProperty"/> changes.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> for which <see cref="IndentLevelProperty"/> changed.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private static void OnIndentLevelChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PropertyGridIndentPresenter propertyGridIndentPresenter = d as PropertyGridIndentPresenter;
			if (propertyGridIndentPresenter == null)
				return;
			// The number of indent cells equals the indent level. The ItemsSource is an array of
			// that many zeros, whose values are never read; for example, level 3 gives three
			// cells. A negative level makes the array constructor throw.
			propertyGridIndentPresenter.ItemsSource = new int[(int)e.NewValue];
		}

        /// <summary>
        /// Initializes the <see cref="PropertyGridIndentPresenter" /> class.
        /// </summary>
        static PropertyGridIndentPresenter()
        {
            // Overrides the default style key, so the ItemsControl theme style is not applied to
            // this presenter.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGridIndentPresenter), new FrameworkPropertyMetadata(typeof(PropertyGridIndentPresenter)));
		}

        /// <summary>
        /// Raises the <see cref="FrameworkElement.Initialized" /> event. This method is invoked whenever <see cref="FrameworkElement.IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="RoutedEventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Sets the StyleManager default key once base initialization has finished.
            StyleManager.SetDefaultStyleKey(this, typeof(PropertyGridIndentPresenter));
        }
	}
}
