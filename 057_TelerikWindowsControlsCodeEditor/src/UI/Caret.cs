/*
 * Draws the editor's caret as a rectangle template part and positions it on a canvas from the
 * owner editor's caret position. Its height comes from a measured line height, and its width
 * depends on the display mode. A zero-sized CaretTextBox template part takes keyboard focus and
 * text input, and its focus events show or hide the caret. A DispatcherTimer toggles the
 * rectangle's visibility to blink while focus is held. SetOwnerAndUILayers has to run before the
 * template is applied and before UpdateUI, because both use the owner. Text typed into the hidden
 * box is re-raised as TextInserted.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.CodeEditor.Measurement;
using System.Windows.Threading;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Controls.CodeEditor.UI.Layers;
using System.Collections.Generic;
using System.Windows.Media.Effects;
using System.Windows.Input;
using Telerik.Windows.Controls.CodeEditor.UI.Effects;
using Telerik.Windows.Controls.CodeEditor.UI.Input;
using Telerik.Windows.Controls.CodeEditor.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    [TemplatePart(Name = CARET_VISUAL_PART_NAME, Type = typeof(System.Windows.Shapes.Path))]
    [TemplatePart(Name = CARET_TEXTBOX_PART_NAME, Type = typeof(CaretTextBox))]
    public class Caret : ControlBase
    {
        private const string CARET_VISUAL_PART_NAME = "PART_CaretVisual";
        private const string CARET_TEXTBOX_PART_NAME = "PART_CaretTextBox";

        /// <summary>
        /// Blink half-period in milliseconds: the caret is shown for one interval and hidden for
        /// the next.
        /// </summary>
        private static readonly int DEFAULT_BLINK_INTERVAL = 500;

        private readonly DispatcherTimer blinkTimer;

        private RadCodeEditor owner;
        private IEnumerable<UILayer> layersBelowCaretLayer;

        /// <summary>
        /// Set only after both template parts are found. Methods that touch caretVisual or
        /// caretTextBox return early while it is false.
        /// </summary>
        private bool hasAppliedTemplate;
        private CaretTextBox caretTextBox;
        private Rectangle caretVisual;
        private CaretDisplayMode displayMode;

        private bool isInvertBrushValid;

        private bool shouldInvertForeColor;
        private Point viewPoint;
        /// <summary>
        /// Font size used for the line-height measurement. It is kept before the template exists
        /// and applied once UpdateUI can run.
        /// </summary>
        private double fontSizeCache;

        public bool ShouldInvertForeColor
        {
            get
            {
                return this.shouldInvertForeColor;
            }
            set
            {
                if (this.shouldInvertForeColor != value)
                {
                    this.shouldInvertForeColor = value;
                    this.ShouldInvertForeColorChanged();
                }
            }
        }

        public CaretDisplayMode DisplayMode
        {
            get
            {
                return this.displayMode;
            }
            set
            {
                if (this.displayMode != value)
                {
                    this.displayMode = value;
                    this.OnDisplayModeChanged();
                }
            }
        }

        public static readonly DependencyProperty CaretBrushProperty = DependencyProperty.Register("CaretBrush", typeof(Brush), typeof(Caret), new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        public Brush CaretBrush
        {
            get
            {
                return (Brush)this.GetValue(Caret.CaretBrushProperty);
            }
            set
            {
                this.SetValue(Caret.CaretBrushProperty, value);
                if (this.hasAppliedTemplate)
                {
                    this.caretVisual.Fill = value;
                }
            }
        }

        static Caret()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Caret), new FrameworkPropertyMetadata(typeof(Caret)));
        }
        
        public Caret()
        {
            this.Margin = new Thickness(0);
            this.IsTabStop = false;
            this.Width = 1;

            this.blinkTimer = new DispatcherTimer();
            this.blinkTimer.Interval = TimeSpan.FromMilliseconds(DEFAULT_BLINK_INTERVAL);
            this.blinkTimer.Tick += this.BlinkTimer_Tick;

            this.fontSizeCache = 16;
            Panel.SetZIndex(this, 1);
        }

        internal void SetOwnerAndUILayers(RadCodeEditor owner, IEnumerable<UILayer> layersBelowCaretLayer)
        {
            this.owner = owner;
            this.layersBelowCaretLayer = layersBelowCaretLayer;
        }

        private void OnDisplayModeChanged()
        {
            this.SetFontSize(this.fontSizeCache);
            this.UpdateUI();
        }

        /// <summary>
        /// Ignores a size equal to the cached one. Before the template is applied it only stores
        /// the value; afterwards it refreshes layout through UpdateUI.
        /// </summary>
        public void SetFontSize(double fontSize)
        {
            if (this.fontSizeCache == fontSize)
            {
                return;
            }

            this.fontSizeCache = fontSize;
            if (!this.hasAppliedTemplate)
            {
                return;
            }

            this.UpdateUI();
        }

        /// <summary>
        /// Recomputes the caret's size and canvas position and shows it when its corner lies in the
        /// viewport. The line height comes from FontProperties built from the cached size alone, so
        /// it uses that constructor's default family. UpdateExecuted is raised whether or not the
        /// caret was shown.
        /// </summary>
        public void UpdateUI()
        {
            CaretPosition caretPosition = this.owner.CaretPosition;

            TextMeasurementInfo textmeasureInfo = RadTextMeasurer.MeasureLineHeight(new FontProperties(this.fontSizeCache));
            this.Height = Math.Floor(this.GetHeightByDisplayMode(textmeasureInfo.Size.Height));
            this.Width = Math.Floor(this.GetWidthByDisplayMode(caretPosition));

            Point newPosition = this.owner.EditorPresenter.GetDocumentPointFromPosition(caretPosition);
            // Shifts shorter carets down so they sit on the bottom of the line. With a line height
            // of 19.2 in HalfBlock mode, the height is floor(9.6) = 9 and Y moves down by 10.2.
            newPosition.Y += textmeasureInfo.Size.Height - this.Height;

            Canvas.SetLeft(this, newPosition.X);
            Canvas.SetTop(this, newPosition.Y);

            Rect visibleRect = this.owner.Viewport;
            this.viewPoint = new Point(newPosition.X - visibleRect.Left, newPosition.Y - visibleRect.Top);

            // Rounds the corner up before the viewport test, so a caret at a fractional position
            // just outside the left or top edge is not shown.
            Point controlCornerPoint = new Point(Math.Ceiling(newPosition.X), Math.Ceiling(newPosition.Y));
            if (this.owner != null && visibleRect.Contains(controlCornerPoint))
            {
                this.Show();
            }

            this.RaiseUpdateExecuted();
        }

        /// <summary>
        /// Full line height for Normal and Block, half for HalfBlock and a quarter for
        /// QuarterBlock, each floored. Any other mode throws.
        /// </summary>
        private double GetHeightByDisplayMode(double lineHeight)
        {
            switch (this.DisplayMode)
            {
                case CaretDisplayMode.Normal:
                case CaretDisplayMode.Block:
                    return Math.Floor(lineHeight);
                case CaretDisplayMode.HalfBlock:
                    return Math.Floor(lineHeight / 2);
                case CaretDisplayMode.QuarterBlock:
                    return Math.Floor(lineHeight / 4);
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Normal mode is a 1-pixel bar. Block modes are as wide as the character under the caret,
        /// measured in the editor's font. At the end of the document the line-break string is
        /// measured instead.
        /// </summary>
        private double GetWidthByDisplayMode(CaretPosition caretPosition)
        {
            if (this.DisplayMode == CaretDisplayMode.Normal)
            {
                return 1;
            }

            string currentLexem = LineBreak.NewLineString;
            if (caretPosition.Index<this.owner.Document.CurrentSnapshot.Length)
            {
                currentLexem = this.owner.Document.CurrentSnapshot.GetText(new Span(caretPosition.Index, 1));
            }
            TextMeasurementInfo textMeasurementInfo = RadTextMeasurer.Measure(currentLexem, this.owner.EditorLayout.Properties.ToFontProperties());
            return textMeasurementInfo.Size.Width;
        }

        /// <summary>
        /// Shows the caret only when the hidden text box holds focus and the owner allows the
        /// caret. Returns false otherwise, hiding a visible caret if the owner has turned it off.
        /// </summary>
        public bool Show()
        {
            if (!this.hasAppliedTemplate || TelerikUIHelper.GetFocusedElement(this) != this.caretTextBox)
            {
                return false;
            }

            if (this.owner != null && !this.owner.IsCaretVisible)
            {
                if (this.caretVisual.Visibility == Visibility.Visible)
                {
                    this.Hide();
                }

                return false;
            }

            this.ShowCaretVisual();

            // Restarting the timer gives a caret that has just moved a full visible interval
            // before it blinks off.
            this.blinkTimer.Stop();//Stop and start again to reset interval
            this.blinkTimer.Start();

            return true;
        }

        public void Hide()
        {
            this.HideCaretVisual();
            if (this.blinkTimer.IsEnabled)
            {
                this.blinkTimer.Stop();
            }
        }

        private void ShowCaretVisual()
        {
            if (!this.hasAppliedTemplate)
            {
                return;
            }

            this.CalculateInvertedColorBrush();
            this.caretVisual.Visibility = Visibility.Visible;
        }

        private void HideCaretVisual()
        {
            if (!this.hasAppliedTemplate)
            {
                return;
            }
            this.caretVisual.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Moves focus to the hidden text box. On success it shows the caret if it is not already
        /// visible; on failure it hides the caret and stops blinking.
        /// </summary>
        public bool Focus()
        {
            if (!this.hasAppliedTemplate)
            {
                return false;
            }

            bool result = this.caretTextBox.Focus();
            if (result)
            {
                if (this.caretVisual.Visibility != Visibility.Visible)
                {
                    this.Show();
                }
            }
            else
            {
                this.Hide();
            }
            return result;
        }

        /// <summary>
        /// Focus landing on the control itself is forwarded to the text box, which is what receives
        /// key input.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            this.Focus();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are required, and the owner must already be set, since the text box gets
            // it as its editor here.
            this.caretVisual = this.GetRequiredTemplateChild<Rectangle>(CARET_VISUAL_PART_NAME);
            this.caretTextBox = this.GetRequiredTemplateChild<CaretTextBox>(CARET_TEXTBOX_PART_NAME);
            this.caretTextBox.Editor = this.owner;
            this.InitCaretTextBox();

            this.hasAppliedTemplate = true;

            // Called directly because setting the property to false below raises no change when it
            // is already false. This call is what applies CaretBrush as the rectangle's fill.
            this.ShouldInvertForeColorChanged();
            this.ShouldInvertForeColor = false;
            this.HideCaretVisual();

            this.SetFontSize(this.fontSizeCache);
        }

        private void InitCaretTextBox()
        {
            // Zero size keeps the box invisible while it can still take focus and text input.
            this.caretTextBox.Width = 0;
            this.caretTextBox.Height = 0;
            this.caretTextBox.TextInserted += this.CaretTextBox_TextInserted;
            this.caretTextBox.GotFocus += this.CaretTextBox_GotFocus;
            this.caretTextBox.LostFocus += this.CaretTextBox_LostFocus;
            // Both logical focus and keyboard focus are tracked, so the caret reacts to either
            // kind of focus change.
            this.caretTextBox.LostKeyboardFocus += CaretTextBox_LostKeyboardFocus;
            this.caretTextBox.GotKeyboardFocus += CaretTextBox_GotKeyboardFocus;
        }

        private void ShouldInvertForeColorChanged()
        {
            if (!this.hasAppliedTemplate)
            {
                return;
            }

            if (this.shouldInvertForeColor)
            {
                this.caretVisual.Effect = new InvertColorsEffect();
                this.isInvertBrushValid = false;
            }
            else
            {
                this.caretVisual.Effect = null;
                this.caretVisual.Fill = this.CaretBrush;
            }
        }

        private void CalculateInvertedColorBrush()
        {
        }

        private void CaretTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void CaretTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Show();
        }

        private void CaretTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.Hide();
        }

        private void CaretTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            this.Show();
        }

        /// <summary>
        /// Each tick flips visibility. Hide stops the timer, so ticks only arrive while the caret
        /// is meant to be active.
        /// </summary>
        private void BlinkTimer_Tick(object sender, EventArgs e)
        {
            if (this.caretVisual.Visibility == Visibility.Visible)
            {
                this.HideCaretVisual();
            }
            else
            {
                this.ShowCaretVisual();
            }
        }

        /// <summary>
        /// Re-raises with the text box as sender rather than the caret.
        /// </summary>
        private void CaretTextBox_TextInserted(object sender, TextInsertedEventArgs e)
        {
            this.OnTextInserted(sender, e);
        }

        public event EventHandler<TextInsertedEventArgs> TextInserted;

        protected virtual void OnTextInserted(object sender, TextInsertedEventArgs e)
        {
            if (this.TextInserted != null)
            {
                this.TextInserted(sender, e);
            }
        }

        public event EventHandler UpdateExecuted;

        /// <summary>
        /// The handler is copied to a local so that a subscriber removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        private void RaiseUpdateExecuted()
        {
            EventHandler handler = this.UpdateExecuted;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
