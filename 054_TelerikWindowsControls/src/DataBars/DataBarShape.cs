using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
namespace Telerik.Windows.Controls.DataBars
{
	/// <summary>
	/// Defining Geometry: MinX = Left; MaxX = Width; MinY = Top; MaxY = Height
	/// </summary>
	public class DataBarShape : System.Windows.Shapes.Shape
	{
		/// <summary>
		/// Identifies the <see cref="LeftPercent"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LeftPercentProperty = DependencyProperty.Register("LeftPercent", typeof(double), typeof(DataBarShape), new PropertyMetadata(0d, new PropertyChangedCallback(DataBarShape.LeftPercentPropertyChanged)));

		/// <summary>
		/// Identifies the <see cref="RightPercent"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RightPercentProperty = DependencyProperty.Register("RightPercent", typeof(double), typeof(DataBarShape), new PropertyMetadata(0d, new PropertyChangedCallback(DataBarShape.RightPercentPropertyChanged)));

		/// <summary>
		/// Identifies the <see cref="HeightPercent"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HeightPercentProperty = DependencyProperty.Register("HeightPercent", typeof(double), typeof(DataBarShape), new PropertyMetadata(1d, new PropertyChangedCallback(DataBarShape.HeightPercentPropertyChanged)));

		/// <summary>
		/// Identifies the <see cref="OutOfRangeRule"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty OutOfRangeRuleProperty = DependencyProperty.Register("OutOfRangeRule", typeof(OutOfRangeRule), typeof(DataBarShape), new PropertyMetadata(OutOfRangeRule.None, new PropertyChangedCallback(DataBarShape.OutOfRangeRulePropertyChanged)));

		/// <summary>
		/// Identifies the <see cref="ShowToolTip"/> dependency property
		/// </summary>
		public static readonly DependencyProperty ShowToolTipProperty = DependencyProperty.Register("ShowToolTip", typeof(bool), typeof(DataBarShape), new PropertyMetadata(ShowToolTipPropertyChanged));

		/// <summary>
		/// Starts as an empty rectangle and is replaced by a new PathGeometry on every
		/// UpdateGeometry call, so the shape has nothing to draw until the first size change or
		/// percent change.
		/// </summary>
		private System.Windows.Media.Geometry definingGeometry = new RectangleGeometry();

		/// <summary>
		/// Gets or sets the percent (from 0 to 1) that represents the offset from the left boundary that the bar shape will have.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the percent (from 0 to 1) that represents the offset from the left boundary that the bar shape will have.")]
		public double LeftPercent
		{
			get
			{
				return (double)this.GetValue(LeftPercentProperty);
			}
			set
			{
				this.SetValue(LeftPercentProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the percent (from 0 to 1) that represents the right boundary of the bar shape.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the percent (from 0 to 1) that represents the offset from the top boundary that the bar shape will have.")]
		public double RightPercent
		{
			get
			{
				return (double)this.GetValue(RightPercentProperty);
			}
			set
			{
				this.SetValue(RightPercentProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the percent (from 0 to 1) that represents the height of the bar shape.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the percent (from 0 to 1) that represents the height of the bar shape.")]
		public double HeightPercent
		{
			get
			{
				return (double)this.GetValue(HeightPercentProperty);
			}
			set
			{
				this.SetValue(HeightPercentProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the OutOfRangeRule. Depending on the value of this property an arrow might be drawn at the left or right hand side of the bar shape. The purpose of the arrow is for the RadDataBar to denote that its value is out of the specified range.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the OutOfRangeRule. Depending on the value of this property an arrow might be drawn at the left or right hand side of the bar shape. The purpose of the arrow is for the RadDataBar to denote that its value is out of the specified range.")]
		public OutOfRangeRule OutOfRangeRule
		{
			get
			{
				return (OutOfRangeRule)this.GetValue(OutOfRangeRuleProperty);
			}
			set
			{
				this.SetValue(OutOfRangeRuleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a value that determines whether a tooltip should be shown or not.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets a value that determines whether a tooltip should be shown or not.")]
		public bool ShowToolTip
		{
			get { return (bool)GetValue(ShowToolTipProperty); }
			set { SetValue(ShowToolTipProperty, value); }
		}

		/// <summary>
		/// Gets a <see cref="T:System.Windows.Media.Geometry" /> that describes the shape of the element.
		/// </summary>
		/// <returns>A geometry value that describes the shape of the element. The default is Windows.Media.Geometry.Empty.</returns>
		protected override System.Windows.Media.Geometry DefiningGeometry
		{
			get
			{
				return this.definingGeometry;
			}
		}

		/// <summary>
		/// Creates the DataBarShape.
		/// </summary>
		public DataBarShape()
		{
			// The geometry is built from pixel sizes, so it has to be rebuilt whenever layout
			// gives the shape a new size. Percent changes alone are not enough.
			this.SizeChanged += new SizeChangedEventHandler(this.DataBarShapeSizeChanged);
			// Combined with the rounding in UpdateGeometry, this keeps bar edges on whole pixels,
			// so adjacent bars do not blur.
			this.SnapsToDevicePixels = true;
		}

		/// <summary>
		/// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
		/// </summary>
		/// <param name="availableSize">The available size that parent elements can give to child elements.</param>
		/// <returns>
		/// The size that this element determines it needs during layout, based on its calculations of child element sizes.
		/// </returns>
		protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
		{
			base.MeasureOverride(availableSize);
			// An infinite constraint, such as one from a StackPanel or ScrollViewer, would be
			// returned as the desired size and fail layout. Returning 0 lets the shape fill
			// whatever it is arranged into.
			availableSize.Height = double.IsInfinity(availableSize.Height) ? 0d : availableSize.Height;
			availableSize.Width = double.IsInfinity(availableSize.Width) ? 0d : availableSize.Width;

			// Round keeps the desired size on whole pixels, to match the rounded coordinates in
			// UpdateGeometry.
			return availableSize.Round();
		}

		private static void LeftPercentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as DataBarShape).UpdateGeometry();
		}

		private static void RightPercentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as DataBarShape).UpdateGeometry();
		}

		private static void HeightPercentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as DataBarShape).UpdateGeometry();
		}

		private static void OutOfRangeRulePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			(sender as DataBarShape).UpdateGeometry();
		}

		private static void ShowToolTipPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var dataBarShape = sender as DataBarShape;

			// Turning the tooltip on binds its content to this element's ToolTip property. Turning
			// it off clears that binding so no empty tooltip pops up.
			if ((bool)e.NewValue)
			{
				dataBarShape.SetBinding(RadToolTipService.ToolTipContentProperty, new Binding("ToolTip"));
			}
			else
			{
				dataBarShape.ClearValue(RadToolTipService.ToolTipContentProperty);
			}
		}

		private void DataBarShapeSizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.UpdateGeometry(e.NewSize.Width, e.NewSize.Height);
		}

		/// <summary>
		/// Used by the property-changed callbacks, which have no size argument. Before the first
		/// layout ActualWidth and ActualHeight are 0, so every point collapses onto the stroke
		/// inset.
		/// </summary>
		private void UpdateGeometry()
		{
			this.UpdateGeometry(this.ActualWidth, this.ActualHeight);
		}

		private void UpdateGeometry(double availableWidth, double availableHeight)
		{
			// Percents are fractions of the width. For example, LeftPercent 0.25, RightPercent
			// 0.75 and width 200 give left 50 and right 150.
			double left = System.Math.Round(this.LeftPercent * availableWidth);
			double right = System.Math.Round(this.RightPercent * availableWidth);
			// Centres the bar vertically. HeightPercent 0.8 at height 30 leaves (0.2 / 2) * 30 = 3
			// above, so top is 3 and bottom is 27.
			double top = System.Math.Round((1d - this.HeightPercent) / 2d * availableHeight);
			double bottom = availableHeight - top;

			// The stroke is drawn centred on the outline, so each edge moves inward by half the
			// thickness to keep the stroke inside the bounds. With StrokeThickness 2, left 50
			// becomes 51 and right 150 becomes 149.
			left += this.StrokeThickness / 2;
			top += this.StrokeThickness / 2;
			bottom -= this.StrokeThickness / 2;
			right -= this.StrokeThickness / 2;
			
			Geometry geometry = GetGeometry(left, top, right, bottom, this.OutOfRangeRule);

			this.definingGeometry = geometry;
			this.InvalidateVisual();
		}

		private Geometry GetGeometry(double left, double top, double right, double bottom, OutOfRangeRule outOfRangeRule)
		{

			// Equal percents mean a zero-length value, so an empty geometry is returned instead of
			// a one-pixel sliver or a stray arrow.
			if (this.LeftPercent == this.RightPercent)
			{
				return new PathGeometry();
			}

			double angleInRadians = System.Math.PI / 4;// 45 degree

			// With a 45 degree angle, tan is 1, so the arrow is as long as half the bar height.
			// For a bar 24 high, both arrowWidth and arrowHeight are 12.
			double arrowWidth = (bottom - top) / 2 / System.Math.Tan(angleInRadians);
			double arrowHeight = (bottom - top) / 2;

			PathFigure resultingPathFigure = new PathFigure();

			if (outOfRangeRule == OutOfRangeRule.Right)
			{
				resultingPathFigure.StartPoint = new Point(left, top);

				// When the bar is shorter than the arrow, the straight top and bottom edges are
				// dropped and only the arrow triangle from left to the tip is drawn.
				if (left < right - arrowWidth)
					resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(right - arrowWidth, top) });

				resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(right, top + arrowHeight) });

				if (left < right - arrowWidth)
					resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(right - arrowWidth, bottom) });

				resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(left, bottom) });
			}
			else if (this.OutOfRangeRule == OutOfRangeRule.Left)
			{
				// The figure starts at the arrow tip, which sits at the vertical middle of the
				// left edge, and closes back to it through IsClosed.
				resultingPathFigure.StartPoint = new Point(left, top + arrowHeight);

				if (left + arrowWidth < right)
					resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(left + arrowWidth, top) });

				resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(right, top) });
				resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(right, bottom) });

				if (left < right - arrowWidth)
					resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(left + arrowWidth, bottom) });
			}
			else
			{
				resultingPathFigure = new PathFigure()
				{
					StartPoint = new Point(left, top)
				};
				resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(right, top) });
				resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(right, bottom) });
				resultingPathFigure.Segments.Add(new LineSegment() { Point = new Point(left, bottom) });
			}

			// Closing the figure supplies the last edge in every branch, for example from (left,
			// bottom) back to the start.
			resultingPathFigure.IsClosed = true;

			return new PathGeometry()
			{
				Figures = { resultingPathFigure }
			};
		}
	}
}
