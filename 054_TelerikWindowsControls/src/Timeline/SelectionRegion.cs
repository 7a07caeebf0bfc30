/*
 * Keeps an origin point and a current point as dependency properties of a styled control. A change
 * to either point makes the nearest enclosing Panel re-measure, so that panel can lay the region
 * out again from the new points. The default style key is set in two places: through metadata in
 * the static constructor, and through StyleManager when the control is initialized.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Controls.Timeline
{
	public class SelectionRegion : Control, ISelectionRegion
	{
		public static readonly DependencyProperty OriginPointProperty;

		public static readonly DependencyProperty CurrentPointProperty;

		public Point OriginPoint
		{
			get
			{
				return (Point)this.GetValue(SelectionRegion.OriginPointProperty);
			}
			set
			{
				this.SetValue(SelectionRegion.OriginPointProperty, value);
			}
		}

		public Point CurrentPoint
		{
			get
			{
				return (Point)this.GetValue(SelectionRegion.CurrentPointProperty);
			}
			set
			{
				this.SetValue(SelectionRegion.CurrentPointProperty, value);
			}
		}

		[System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			StyleManager.SetDefaultStyleKey(this, typeof(SelectionRegion));
		}

		static SelectionRegion()
		{
			SelectionRegion.OriginPointProperty = DependencyPropertyExtensions.Register("OriginPoint", typeof(Point), typeof(SelectionRegion), new PropertyMetadata(new PropertyChangedCallback(OnPointPropertyChanged)));
			SelectionRegion.CurrentPointProperty = DependencyPropertyExtensions.Register("CurrentPoint", typeof(Point), typeof(SelectionRegion), new PropertyMetadata(new PropertyChangedCallback(OnPointPropertyChanged)));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionRegion), new FrameworkPropertyMetadata(typeof(SelectionRegion)));
		}

		/// <summary>
		/// Both point properties share this callback. The region does not size itself; only its
		/// parent panel's measure is invalidated.
		/// </summary>
		private static void OnPointPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			SelectionRegion selectionRegion = sender as SelectionRegion;
			selectionRegion.InvalidatePanel();
		}

		private void InvalidatePanel()
		{
			// When the region has no Panel ancestor, a point change has no layout effect.
			Panel parent = this.GetParent<Panel>();
			if (parent != null)
			{
				parent.InvalidateMeasure();
			}
		}
	}
}
