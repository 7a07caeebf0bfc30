/*
 * A lightweight text element that draws one FormattedText built from the concatenated runs in
 * Inlines, with each run's Foreground applied to its character range. Any change to Inlines or to
 * a formatting setter goes through OnTextChanged. That discards the cached typeface and
 * FormattedText and invalidates measure and render, but only while the element has a visual parent
 * and the text is non-null. MeasureOverride rebuilds the FormattedText lazily and sizes to it plus
 * padding. OnRender draws only that cached text, positioned by VerticalAlignment and TextAlignment
 * and clipped when it overflows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI.TextRendering
{
    public class RadTextBlock : FrameworkElement
    {
        /// <summary>
        /// Concatenation of all runs, recomputed on every collection change. It is null until
        /// Inlines first changes.
        /// </summary>
        string text;
        double fontSize;
        FontFamily fontFamily;
        FontStyle fontStyle;
        FontWeight fontWeight;
        FontStretch fontStretch;
        Brush foreground;
        TextAlignment textAlignment;
        Thickness padding;
        Typeface typeFace;
        FlowDirection flowDirection;
        /// <summary>
        /// Mirror of the VerticalAlignment dependency property, kept in sync by OnPropertyChanged
        /// and read by OnRender.
        /// </summary>
        VerticalAlignment verticalAlignment;
        CultureInfo culture;
        /// <summary>
        /// Cached layout of the text. Null means it must be rebuilt; it also stays null when the
        /// text is empty.
        /// </summary>
        FormattedText formattedText;

        /// <summary>
        /// While false, OnTextChanged does nothing. Attaching to a parent triggers a full
        /// invalidation.
        /// </summary>
        bool hasParent;

        readonly ObservableCollection<RadRun> inlines;

        [System.Windows.Localizability( System.Windows.LocalizationCategory.Text )]
        public string Text
        {
            get
            {
                return this.text;
            }
            // Replaces all runs with a single run. Clear and Add each raise CollectionChanged, so
            // the text is recomputed twice and ends as the new value; null becomes an empty
            // string.
            set
            {
                RadRun run = new RadRun();
                run.Text = value;

                this.inlines.Clear();
                this.inlines.Add( run );
            }
        }

        public double FontSize
        {
            get
            {
                return this.fontSize;
            }
            // This setter and the other formatting setters below act only when the value differs,
            // then call OnTextChanged to drop the cached layout.
            set
            {
                if( this.fontSize != value )
                {
                    this.fontSize = value;

                    this.OnTextChanged();
                }
            }
        }

        public FontFamily FontFamily
        {
            get
            {
                return this.fontFamily;
            }
            set
            {
                if( this.fontFamily != value )
                {
                    this.fontFamily = value;

                    this.OnTextChanged();
                }
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                return this.fontStyle;
            }
            set
            {
                if( this.fontStyle != value )
                {
                    this.fontStyle = value;

                    this.OnTextChanged();
                }
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                return this.fontWeight;
            }
            set
            {
                if( this.fontWeight != value )
                {
                    this.fontWeight = value;

                    this.OnTextChanged();
                }
            }
        }

        public FontStretch FontStretch
        {
            get
            {
                return this.fontStretch;
            }
            set
            {
                if( this.fontStretch != value )
                {
                    this.fontStretch = value;

                    this.OnTextChanged();
                }
            }
        }

        /// <summary>
        /// Default brush for the whole text. Runs with their own Foreground override it over their
        /// range.
        /// </summary>
        public Brush Foreground
        {
            get
            {
                return this.foreground;
            }
            set
            {
                if( this.foreground != value )
                {
                    this.foreground = value;

                    this.OnTextChanged();
                }
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return this.textAlignment;
            }
            set
            {
                if( this.textAlignment != value )
                {
                    this.textAlignment = value;

                    this.OnTextChanged();
                }
            }
        }

        /// <summary>
        /// Used by MeasureOverride to enlarge the desired size and by OnRender to offset and centre
        /// the text.
        /// </summary>
        public Thickness Padding
        {
            get
            {
                return this.padding;
            }
            set
            {
                if( this.padding != value )
                {
                    this.padding = value;

                    this.OnTextChanged();
                }
            }
        }

        public CultureInfo Culture
        {
            get
            {
                return this.culture;
            }
            set
            {
                if( this.culture != value )
                {
                    this.culture = value;

                    this.OnTextChanged();
                }
            }
        }

        public FlowDirection FlowDirection
        {
            get
            {
                return this.flowDirection;
            }
            // This property hides FrameworkElement.FlowDirection; its setter writes only the
            // private field. Changes to the dependency property reach the field through
            // OnPropertyChanged.
            set
            {
                if( this.flowDirection != value )
                {
                    this.flowDirection = value;

                    this.OnTextChanged();
                }
            }
        }

        /// <summary>
        /// Adding or removing runs recomputes the text. Changing Text or Foreground of a run
        /// already in the collection raises nothing and is not picked up.
        /// </summary>
        public ICollection<RadRun> Inlines
        {
            get
            {
                return this.inlines;
            }
        }

        public RadTextBlock()
        {
            this.inlines = new ObservableCollection<RadRun>();
            this.inlines.CollectionChanged += this.Inlines_CollectionChanged;

            this.flowDirection = this.FlowDirection;
            // Seeds the mirror with the current value so OnRender has one before any property
            // change arrives.
            this.verticalAlignment = this.VerticalAlignment;
        }

        /// <summary>
        /// Rebuilds the full text from all runs on every change. For example, runs "int" and " x"
        /// give "int x".
        /// </summary>
        private void Inlines_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            StringBuilder sb = new StringBuilder();
            foreach( var run in this.inlines )
            {
                sb.Append( run.Text );
            }
            this.text = sb.ToString();
            this.OnTextChanged();
        }

        /// <summary>
        /// Does nothing while a cached layout exists or the text is null or empty. An empty text
        /// leaves formattedText null, so measure falls back to the base size and nothing is drawn.
        /// The typeface is rebuilt only when any of its four font values differs.
        /// </summary>
        private void EnsureFormattedTextUpdated()
        {
            if( this.formattedText != null )
            {
                return;
            }

            if( string.IsNullOrEmpty( this.text ) )
            {
                return;
            }

            if( this.typeFace == null ||
                this.typeFace.FontFamily != this.fontFamily ||
                this.typeFace.Style != this.fontStyle ||
                this.typeFace.Weight != this.fontWeight ||
                this.typeFace.Stretch != this.fontStretch )
            {
                this.typeFace = new Typeface(
                    this.fontFamily,
                    this.fontStyle,
                    this.fontWeight,
                    this.fontStretch );
            }

            this.formattedText = new System.Windows.Media.FormattedText(
                this.text,
                this.culture,
                this.flowDirection,
                this.typeFace,
                this.fontSize,
                this.foreground );

            // Applies per-run brushes by running offset. For example, "int" in blue followed by "
            // x" with no brush colours characters 0–2 blue, and the rest keeps the default
            // foreground.
            int start = 0;
            foreach( var run in this.inlines )
            {
                if( run.Foreground != null )
                {
                    this.formattedText.SetForegroundBrush( run.Foreground, start, run.Text.Length );
                }

                start += run.Text.Length;
            }
        }

        protected override void OnVisualParentChanged( DependencyObject oldParent )
        {
            base.OnVisualParentChanged( oldParent );

            // Recorded before OnTextChanged so that an element just attached invalidates, while a
            // detached one skips work.
            this.hasParent = VisualTreeHelper.GetParent( this ) != null;

            this.OnTextChanged();
        }

        protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
        {
            base.OnPropertyChanged( e );

            if( e.Property == FrameworkElement.FlowDirectionProperty )
            {
                this.flowDirection = ( FlowDirection )e.NewValue;

                this.OnTextChanged();
            }

            if( e.Property == FrameworkElement.VerticalAlignmentProperty )
            {
                this.verticalAlignment = ( VerticalAlignment )e.NewValue;

                // Alignment only moves the text, so arrange and render are invalidated while the
                // cached layout and measure stay.
                this.InvalidateArrange();
                this.InvalidateVisual();
            }
        }

        protected override void OnRender( DrawingContext dc )
        {
            base.OnRender( dc );

            if( this.formattedText == null )
            {
                return;
            }

            double height = this.RenderSize.Height;
            double width = this.RenderSize.Width;

            double y = 0;
            double top = this.Padding.Top;
            double bottom = this.Padding.Bottom;
            double formattedTextHeight = this.formattedText.Height;

            // Top and Stretch place the text below the top padding. Center centres it only when
            // text and padding fit, otherwise y stays 0. For example, height 20, padding 2 and 2,
            // text height 12 give y = 2 + (20 − 16) / 2 = 4. Bottom places it above the bottom
            // padding.
            if( this.verticalAlignment == VerticalAlignment.Top || this.verticalAlignment == VerticalAlignment.Stretch )
            {
                y += top;
            }
            else if( this.verticalAlignment == VerticalAlignment.Center )
            {
                if( top + formattedTextHeight + bottom < height )
                {
                    y += top + ( height - ( top + formattedTextHeight + bottom ) ) / 2;
                }
            }
            else
            {
                y += height - formattedTextHeight - bottom;
            }

            double x = 0;
            double left = this.Padding.Left;
            double right = this.Padding.Right;
            double formattedTextWidth = this.formattedText.Width;

            // Left and Justify start after the left padding. Center has no fit check, so x can go
            // negative. For example, width 100, padding 4 and 4, text width 60 give x = 4 + (100 −
            // 68) / 2 = 20. Right places the text just before the right padding.
            if( this.TextAlignment == TextAlignment.Justify || this.TextAlignment == TextAlignment.Left )
            {
                x += left;
            }
            else if( this.TextAlignment == TextAlignment.Center )
            {
                x += left + ( width - ( left + formattedTextWidth + right ) ) / 2;
            }
            else
            {
                x += width - this.formattedText.Width - right;
            }

            // Text wider or taller than the render size is clipped to the element's bounds.
            if( left + formattedTextWidth + right > width ||
                top + formattedTextHeight + bottom > height )
            {
                dc.PushClip( new RectangleGeometry( new Rect( 0, 0, width, height ) ) );
                dc.DrawText( this.formattedText, new Point( x, y ) );
                dc.Pop();
                return;
            }

            dc.DrawText( this.formattedText, new Point( x, y ) );
        }

        /// <summary>
        /// The desired width is text width plus left and right padding, and the height is text
        /// height plus top and bottom padding. For example, 50 × 14 text with padding 2 all round
        /// gives 54 × 18.
        /// </summary>
        protected override Size MeasureOverride( Size availableSize )
        {
            this.EnsureFormattedTextUpdated();

            if( this.formattedText == null )
            {
                return base.MeasureOverride( availableSize );
            }

            double verticalPadding = this.Padding.Left + this.Padding.Right;
            double horizontalPadding = this.Padding.Top + this.Padding.Bottom;

            return new Size(
                this.formattedText.Width + verticalPadding,
                this.formattedText.Height + horizontalPadding );
        }

        /// <summary>
        /// Any point inside the render bounds counts as a hit, including areas with no drawn text.
        /// A null argument throws.
        /// </summary>
        protected override HitTestResult HitTestCore( PointHitTestParameters hitTestParameters )
        {
            if( hitTestParameters == null )
            {
                throw new ArgumentNullException( "hitTestParameters" );
            }

            Rect walkedBounds = new Rect( new Point( 0, 0 ), RenderSize );

            if( walkedBounds.Contains( hitTestParameters.HitPoint ) )
            {
                return new PointHitTestResult( this, hitTestParameters.HitPoint );
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Drops both caches so the next measure rebuilds them. It is skipped when there is no
        /// parent or no text yet.
        /// </summary>
        private void OnTextChanged()
        {
            if( this.hasParent && this.text != null )
            {
                this.typeFace = null;
                this.formattedText = null;
                this.InvalidateMeasure();
                this.InvalidateVisual();
            }
        }
    }
}
