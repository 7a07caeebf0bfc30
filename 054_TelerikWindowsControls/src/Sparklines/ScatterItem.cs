using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Sparklines
{
	/// <summary>
	/// Represents an item in the <see cref="ScatterContainer"/>.
	/// </summary>
	public class ScatterItem : SparklineItemBase
	{
		/// <summary>
		/// Initializes the <see cref="ScatterItem"/> class.
		/// </summary>
		static ScatterItem()
		{
			// Registers the default style key so each scatter item picks up its own theme style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				typeof(ScatterItem),
				new FrameworkPropertyMetadata(typeof(ScatterItem)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScatterItem"/> class.
		/// </summary>
		public ScatterItem()
		{

		}

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event.
        /// This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true
        /// internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(ScatterItem));
		}
	}
}
