using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Timeline
{
	/// <summary>
	/// Represents a child in a <see cref="TimelineStripLineContainer"/>.
	/// </summary>
	public class TimelineStripLineControl : Control
	{
		/// <summary>
		/// Identifies the <see cref="TimelineStripLineControl.AlternateStyle"/> dependency property.
		/// </summary>
		[Description("Identifies the AlternateStyle dependency property.")]
		public static readonly DependencyProperty AlternateStyleProperty;

		/// <summary>
		/// Identifies the <see cref="TimelineStripLineControl.NormalStyle"/> dependency property.
		/// </summary>
		[Description("Identifies the NormalStyle dependency property.")]
		public static readonly DependencyProperty NormalStyleProperty;

		/// <summary>
		/// Identifies the <see cref="TimelineStripLineControl.ElementStyle"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ElementStyleProperty;

		static TimelineStripLineControl()
		{
			// Normal and alternate styles hold the two stripe looks; the container copies one of
			// them into ElementStyle for each strip.
			AlternateStyleProperty = DependencyProperty.Register(
				"AlternateStyle",
				typeof(Style),
				typeof(TimelineStripLineControl),
				new PropertyMetadata());

			NormalStyleProperty = DependencyProperty.Register(
				"NormalStyle",
				typeof(Style),
				typeof(TimelineStripLineControl),
				new PropertyMetadata());

			ElementStyleProperty = DependencyProperty.Register(
				"ElementStyle",
				typeof(Style),
				typeof(TimelineStripLineControl),
				new PropertyMetadata());

			// Links the type to its default template lookup in the theme resources.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineStripLineControl), new FrameworkPropertyMetadata(typeof(TimelineStripLineControl)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimelineStripLineControl"/> class.
		/// </summary>
		public TimelineStripLineControl()
		{ 
		}

		/// <summary>
		/// Gets or sets the <see cref="AlternateStyleProperty"/> property.
		/// </summary>
		[Description("Gets or sets the property.")]
		public Style AlternateStyle
		{
			get { return (Style)GetValue(AlternateStyleProperty); }
			set { SetValue(AlternateStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="TimelineStripLineControl.NormalStyle"/> property.
		/// </summary>
		[Description("Gets or sets the property.")]
		public Style NormalStyle
		{
			get { return (Style)GetValue(NormalStyleProperty); }
			set { SetValue(NormalStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="ElementStyleProperty"/> property.
		/// </summary>
		[Description("Gets or sets the element style.")]
		public Style ElementStyle
		{
			get { return (Style)GetValue(ElementStyleProperty); }
			set { SetValue(ElementStyleProperty, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
		/// </summary>
		/// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
		[Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			// Done after base initialization so the theme style key applies once the element is
			// initialized.
			StyleManager.SetDefaultStyleKey(this, typeof(TimelineStripLineControl));
		}
	}
}
