/*
 * Hosts the editor's drawing canvas, caret element and drop marker, and turns the owning editor's
 * layout into scroll bar settings, a viewport in document units and a redraw of layered UI.
 * Assigning an owner subscribes to its document, caret, scroll bar, layout, folding and zoom
 * events, and most of those handlers only set a dirty flag and invalidate layout. The next
 * ArrangeOverride then sizes the scroll bars, computes the viewport and calls UpdateUI, which
 * redraws the layers only when the viewport moved or a flag is set. Mouse input and caret key
 * events go to the selection handlers and to the owner. Two dispatcher timers batch thumb
 * scrolling and drive auto-scroll during drag selection. Scroll offsets are kept both here and in
 * the owner's scroll bars, and the offset setters keep the two in step.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI
{
    #region Usings

    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Telerik.Windows.Controls.CodeEditor.UI.Input;
    using Telerik.Windows.Controls.CodeEditor.UI.Layers;
    using Telerik.Windows.Controls.CodeEditor.Utilities;
    using Telerik.Windows.Documents.Code.Text;
    using KeyboardHelper = Telerik.Windows.Controls.CodeEditor.Utilities.KeyboardHelper;
    using InputType = Telerik.Windows.Controls.CodeEditor.UI.Input.InputType;

    #endregion

    /// <summary>
    /// Two coordinate spaces are used: view points are in this control's pixels, and document
    /// points are view points divided by the owner's ScaleFactor plus the scroll offsets.
    /// </summary>
    public class CodeEditorPresenter : ContentControl, ICodeEditorPresenter
    {
        /// <summary>
        /// Width of the band along each edge where a drag selection starts auto-scroll; it is also
        /// the largest step per axis that one dragTimer tick may scroll.
        /// </summary>
        protected internal static readonly double DRAG_MARGIN = 32;
        private RadCodeEditor owner;
        private Rect lastViewport;
        /// <summary>
        /// Step added to the scroll offsets on each dragTimer tick; negative values scroll up or
        /// left, and each component stays within plus or minus DRAG_MARGIN.
        /// </summary>
        private Point dragScrollDirection = new Point(0, 0);
        /// <summary>
        /// One-shot 15 ms timer; thumb scrolling only starts it, and its single tick invalidates
        /// layout.
        /// </summary>
        private DispatcherTimer scrollTimer;
        /// <summary>
        /// Repeats every 50 ms while a drag selection is outside the inner drag rectangle, and
        /// stops itself once dragging ends.
        /// </summary>
        private DispatcherTimer dragTimer;
        private Caret caretUI;
        private DropPositionMarker dropPositionMarker;
        private Canvas editorCanvas;
        /// <summary>
        /// Together with the next three flags, this makes UpdateUI redraw even when the viewport
        /// has not moved; UpdateUI clears all four after the redraw.
        /// </summary>
        private bool hasTextContentChange;
        private bool hasLayoutPropertiesChange;
        private bool hasFoldingChange;
        private bool forceInvalidateLayout;
        /// <summary>
        /// Stands in for an infinite available size when the layout is measured.
        /// </summary>
        public static readonly Size MAX_SIZE = new Size(32767, 32767);
        /// <summary>
        /// Layer named "Selection", looked up in InitializeUILayers; the caret, drop marker and
        /// selection UI live in its container.
        /// </summary>
        private UILayer selectionUILayer;
        private readonly UILayerStack uiLayers;
        private SelectionUI selectionUI;
        /// <summary>
        /// Both positions are refreshed on every mouse move; dragTimer re-sends the view position
        /// so that the selection follows the content scrolling under a mouse that is not moving.
        /// </summary>
        private Point lastMousePositionInDocument;
        private Point lastMousePositionInView;
        /// <summary>
        /// Set when the caret moves while a text or layout change is pending, so that scrolling the
        /// caret into view waits until after the next redraw in UpdateUI.
        /// </summary>
        private bool caretMoved;
        private readonly CaretTextInputHandler caretTextInputHandler;
        private static readonly Rect EmptyRectangle = new Rect(0, 0, 0, 0);
        /// <summary>
        /// Context from the last redraw; the document content handlers invalidate it whenever the
        /// text changes.
        /// </summary>
        private UIUpdateContext updateContextCache;

        /// <summary>
        /// True only when keyboard focus is on the caret element itself, not on the presenter or
        /// anything else.
        /// </summary>
        public bool IsFocused
        {
            get
            {
                var focusedElement = TelerikUIHelper.GetFocusedElement(this);
                if (focusedElement == this.caretUI)
                {
                    return true;
                }

                return false;
            }
        }

        public Caret Caret
        {
            get
            {
                return this.caretUI;
            }
        }

        internal SelectionUI SelectionUI
        {
            get
            {
                return this.selectionUI;
            }
        }

        internal MouseSelectionHandler MouseSelectionHandler { get; set; }

        internal KeyboardSelectionHandler KeyboardSelectionHandler { get; set; }

        public double VerticalScrollOffset { get; protected set; }

        public double HorizontalScrollOffset { get; protected set; }

        internal bool UseShiftKeyInSelection { get; set; }

        public RadCodeEditor Owner
        {
            get
            {
                return this.owner;
            }

            set
            {
                // Assigning the same owner again does nothing, so handlers are never attached
                // twice.
                if (this.owner == value)
                {
                    return;
                }

                // Must run while this.owner still holds the old editor, because it detaches the
                // handlers from that editor.
                this.OnOwnerChanging();
                this.owner = value;
                this.OnOwnerChanged();
            }
        }

        /// <summary>
        /// Visible region in document units: the origin is the scroll offsets and the size is the
        /// control size divided by the scale factor.
        /// </summary>
        public Rect Viewport
        {
            get
            {
                return this.lastViewport;
            }
            private set
            {
                // ViewportChanged is raised only when the rectangle actually differs.
                if (this.lastViewport != value)
                {
                    this.lastViewport = value;
                    this.OnViewportChanged();
                }
            }
        }

        internal CaretDisplayMode CaretDisplayMode
        {
            get
            {
                return this.caretUI.DisplayMode;
            }
            set
            {
                this.caretUI.DisplayMode = value;
            }
        }

        public CodeEditorPresenter()
        {
            this.Unloaded += this.CodeEditorPresenter_Unloaded;

            this.UseShiftKeyInSelection = true;

            this.editorCanvas = new Canvas();
            this.Content = this.editorCanvas;

            // A transparent brush, unlike a null background, makes the whole canvas hit-testable,
            // so clicks on empty areas still reach the mouse handlers.
            this.editorCanvas.Background = new SolidColorBrush(Colors.Transparent);
            this.Cursor = Cursors.IBeam;

            this.caretUI = new Caret();
            // PreviewKeyDown is used so the owner sees keys before the caret's own handling runs.
            this.caretUI.PreviewKeyDown += this.Caret_KeyDown;
            this.caretUI.KeyUp += this.CaretUI_KeyUp;
            this.caretTextInputHandler = new CaretTextInputHandler(this, this.caretUI);

            this.dropPositionMarker = new DropPositionMarker();
            this.uiLayers = new UILayerStack();

            this.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.VerticalAlignment = VerticalAlignment.Stretch;

            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;

            this.editorCanvas.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.editorCanvas.VerticalAlignment = VerticalAlignment.Stretch;

            // Thumb drags raise many Scroll events, but these only start the timer, so layout is
            // invalidated at most once per 15 ms.
            this.scrollTimer = new DispatcherTimer();
            this.scrollTimer.Interval = TimeSpan.FromMilliseconds(15);
            this.scrollTimer.Tick += this.scrollTimer_Tick;

            this.dragTimer = new DispatcherTimer();
            this.dragTimer.Interval = TimeSpan.FromMilliseconds(50);
            this.dragTimer.Tick += this.dragTimer_Tick;
        }

        /// <summary>
        /// An empty viewport counts as a change unless the current one is already empty, so on
        /// unload the layers redraw for a zero-size area.
        /// </summary>
        private void CodeEditorPresenter_Unloaded(object sender, RoutedEventArgs e)
        {
            this.UpdateUI(EmptyRectangle);
        }

        /// <summary>
        /// Rebuilds the layer stack from the owner's builder; the "Selection" layer is required
        /// because SetupUILayers puts the caret and drop marker in it.
        /// </summary>
        private void InitializeUILayers()
        {
            this.ClearPresenterUI();
            this.uiLayers.Clear();
            this.Owner.UILayersBuilder.BuildUILayers(this.uiLayers);

            selectionUILayer = this.uiLayers.GetLayerByName("Selection");

            if (selectionUILayer == null)
            {
                throw new NullReferenceException("Selection layer should be presented");
            }
        }

        /// <summary>
        /// Clears first because it runs again on every document change, and re-adding a container
        /// that already has a parent would fail. Containers are added in stack order, so later
        /// layers draw above earlier ones.
        /// </summary>
        private void SetupUILayers()
        {
            this.ClearPresenterUI();

            foreach (var layer in this.uiLayers)
            {
                this.editorCanvas.Children.Add(layer.Container);
            }

            selectionUILayer.Container.Children.Add(this.caretUI);
            selectionUILayer.Container.Children.Add(this.dropPositionMarker);
            selectionUILayer.AddUIProvider(this.selectionUI);
        }
       
        private void ClearPresenterUI()
        {
            this.uiLayers.ClearLayersChildren();
            this.editorCanvas.Children.Clear();
        }

        public void FocusCaret()
        {
            this.FocusCaret(true);
        }

        /// <summary>
        /// When not forced, the method walks up the visual tree from the focused element. It
        /// focuses the caret only if the owner is an ancestor, or if the walk hits a non-visual
        /// element and GetParent throws. If nothing is focused, or focus is outside the editor,
        /// focus stays where it is.
        /// </summary>
        internal void FocusCaret(bool forceFocus)
        {
            if (!forceFocus)
            {
                var focusedElement = TelerikUIHelper.GetFocusedElement(this);
                if (focusedElement != null)
                {
                    DependencyObject currentObject = focusedElement;
                    while (currentObject != null)
                    {
                        if (currentObject == this.Owner)
                        {
                            forceFocus = true;
                            break;
                        }
                        try
                        {
                            currentObject = VisualTreeHelper.GetParent(currentObject);
                        }
                        catch (System.InvalidOperationException)
                        {
                            forceFocus = true;
                            break;
                        }
                    }
                }
            }

            if (forceFocus)
            {
                this.caretUI.Focus();
            }
        }

        /// <summary>
        /// Only focus aimed at the presenter itself is passed on; focus landing on the caret also
        /// bubbles here but fails the source check, so it does not refocus in a loop.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            if (e.OriginalSource == this)
            {
                this.FocusCaret();
            }
        }

        /// <summary>
        /// The returned size is the layout size capped by the available size. For example, with 500
        /// by infinity available and a layout of 800 by 1200, it returns 500 by 1200.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            double availableWidth = availableSize.Width;
            if (double.IsInfinity(availableWidth))
            {
                availableWidth = MAX_SIZE.Width;
            }

            double availableHeight = availableSize.Height;
            if (double.IsInfinity(availableHeight))
            {
                availableHeight = MAX_SIZE.Height;
            }

            // The layout is measured only against the width; an infinite width has already become
            // 32767.
            this.owner.EditorLayout.Measure(availableWidth);
            base.MeasureOverride(availableSize);

            return new Size(
                Math.Min(this.owner.EditorLayout.Width, availableSize.Width),
                Math.Min(this.owner.EditorLayout.Height, availableSize.Height));
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            this.owner.EditorLayout.Arrange();

            // Sizes are converted into document units. At scale 1.5 a 600 px height becomes a
            // viewport of 400 units, and a layout height of 1000.4 gives a scroll maximum of 1000
            // - 400 = 600.
            double viewportWidth = finalSize.Width / owner.ScaleFactor.Width;
            double viewportHeight = finalSize.Height / owner.ScaleFactor.Height;
            var actualSize = new Size(owner.EditorLayout.Width, owner.EditorLayout.Height);

            UpdateScrollBar(viewportHeight, Math.Round(actualSize.Height) - viewportHeight, owner.VerticalScrollBar, this.owner.VerticalScrollBarVisibility);
            // Setting Maximum coerces the scroll bar's Value down, so taking the minimum pulls the
            // offset back when content shrinks.
            this.VerticalScrollOffset = Math.Min(this.VerticalScrollOffset, this.owner.VerticalScrollBar.Value);
            this.owner.VerticalScrollBar.Value = this.VerticalScrollOffset;

            UpdateScrollBar(viewportWidth, Math.Round(actualSize.Width) - viewportWidth, this.owner.HorizontalScrollBar, this.owner.HorizontalScrollBarVisibility);
            this.HorizontalScrollOffset = Math.Min(this.HorizontalScrollOffset, this.owner.HorizontalScrollBar.Value);
            this.owner.HorizontalScrollBar.Value = this.HorizontalScrollOffset;

            var viewport = new Rect(
                (float)this.HorizontalScrollOffset,
                (float)this.VerticalScrollOffset,
                (float)(finalSize.Width / this.owner.ScaleFactor.Width),
                (float)(finalSize.Height / this.owner.ScaleFactor.Height));

            // Runs after both scroll bars are updated, so the viewport uses the clamped offsets.
            this.UpdateUI(viewport);

            return finalSize;
        }

        /// <summary>
        /// Redraw order: store the viewport (which raises ViewportChanged), build a fresh context,
        /// update every layer, clear the flags, scroll a deferred caret into view, then position
        /// the caret.
        /// </summary>
        private void UpdateUI(Rect viewPort)
        {
            bool viewPortChanged = viewPort != this.Viewport;

            if (!viewPortChanged
                && !this.hasFoldingChange
                && !this.hasTextContentChange
                && !this.hasLayoutPropertiesChange
                && !this.forceInvalidateLayout)
            {
                return;
            }

            this.Viewport = viewPort;

            this.updateContextCache = new UIUpdateContext(this);
            this.uiLayers.UpdateUI(this.updateContextCache);

            this.hasFoldingChange = false;
            this.hasTextContentChange = false;
            this.hasLayoutPropertiesChange = false;
            this.forceInvalidateLayout = false;

            // Scrolling may change the offsets and invalidate layout again, which leads to another
            // arrange pass with the new viewport.
            if (this.caretMoved)
            {
                this.UpdateScrollOffsetFromDocumentPosition(this.owner.CaretPosition);
                this.caretMoved = false;
            }

            this.MoveCaretUIToPosition();
        }

        /// <summary>
        /// Disabled and Hidden collapse the bar and Visible shows it; for the remaining value the
        /// visibility is left unchanged and the bar is enabled only when there is something to
        /// scroll. LargeChange is the viewport minus 16, but at least 16: a 400 viewport gives 384
        /// and a 20 viewport gives 16.
        /// </summary>
        protected static void UpdateScrollBar(double viewportSize, double max, ScrollBar scrollBar, ScrollBarVisibility suggestedVisibility)
        {
            if (suggestedVisibility == ScrollBarVisibility.Disabled || suggestedVisibility == ScrollBarVisibility.Hidden)
            {
                scrollBar.Visibility = Visibility.Collapsed;
            }
            else if (suggestedVisibility == ScrollBarVisibility.Visible)
            {
                scrollBar.Visibility = Visibility.Visible;
            }
            else
            {
                scrollBar.IsEnabled = max > 0.0;
            }

            scrollBar.LargeChange = Math.Max(16, viewportSize - 16.0);
            // With nothing to scroll, Maximum is set to 0 and ViewportSize keeps its previous
            // value.
            if (max > 0.0)
            {
                scrollBar.Maximum = max;
                scrollBar.ViewportSize = viewportSize;
            }
            else
            {
                scrollBar.Maximum = 0.0;
            }
        }

        internal void HideCaret()
        {
            this.caretUI.Hide();
        }

        internal void ShowCaret()
        {
            this.caretUI.Show();
        }
 
        protected void InvalidateLayout()
        {
            this.InvalidateLayout(false);
        }

        /// <summary>
        /// The force flag makes the next UpdateUI redraw even when the viewport and every dirty
        /// flag are unchanged.
        /// </summary>
        public void InvalidateLayout(bool force)
        {
            this.forceInvalidateLayout = force;

            this.InvalidateMeasure();
            this.InvalidateArrange();
        }

        /// <summary>
        /// UpdateLayout runs measure and arrange synchronously, so the redraw finishes before this
        /// method returns.
        /// </summary>
        protected void InvalidateAndUpdateLayout()
        {
            this.InvalidateMeasure();
            this.InvalidateArrange();
            this.UpdateLayout();
        }

        /// <summary>
        /// Clamps each axis into the range from RadCodeEditor.MinScaleFactor to MaxScaleFactor.
        /// </summary>
        protected Size GetValidScaleFactor(double width, double height)
        {
            return new Size(
                    Math.Min(Math.Max(RadCodeEditor.MinScaleFactor, width), RadCodeEditor.MaxScaleFactor),
                    Math.Min(Math.Max(RadCodeEditor.MinScaleFactor, height), RadCodeEditor.MaxScaleFactor));
        }

        /// <summary>
        /// Shift counts as extending the selection only while UseShiftKeyInSelection is on.
        /// </summary>
        private bool SelectionHandlerIsShiftPressed()
        {
            return this.UseShiftKeyInSelection && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The selection mode is chosen before the owner's preview event, so preview handlers
            // see the mode for this press.
            this.InitializeSelectionMode();

            this.Owner.OnPreviewCodeEditorMouseLeftButtonDown(new PreviewCodeEditorMouseButtonEventArgs(e));

            base.OnMouseLeftButtonDown(e);

            // If the preview event or the base class handled the press, no selection starts and
            // the caret is not focused.
            if (!e.Handled)
            {
                var pointerPosition = e.GetPosition(this);

                if (this.MouseSelectionHandler != null)
                {
                    this.MouseSelectionHandler.RegisterDocumentMouseDown((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control, this.SelectionHandlerIsShiftPressed(), pointerPosition, InputType.Mouse);
                }
             
                this.FocusCaret();
            }
        }

        private void InitializeSelectionMode()
        {
            // Alt at press time starts a rectangle selection, but not while a mouse drag or click
            // selection is already running.
            if (KeyboardHelper.IsAltPressed() && !this.IsSelectionInProgress())
            {
                this.Owner.Selection.Mode = TextSelectionMode.Rectangle;
            }
            else
            {
                this.Owner.Selection.Mode = TextSelectionMode.Simple;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (!e.Handled)
            {
                if (this.MouseSelectionHandler != null)
                { 
                    this.MouseSelectionHandler.RegisterDocumentMouseUp(InputType.Mouse);
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The document position is computed on each move even when no selection handler
            // exists.
            this.lastMousePositionInView = e.GetPosition(this);
            this.lastMousePositionInDocument = this.GetDocumentPointFromViewPoint(this.lastMousePositionInView);
  
            if (this.MouseSelectionHandler != null)
            {
                this.MouseSelectionHandler.RegisterDocumentMouseMove(this.lastMousePositionInView, InputType.Mouse);

                // Auto-scroll needs an inner rectangle, so the control must be larger than twice
                // DRAG_MARGIN in both dimensions.
                if (this.MouseSelectionHandler.IsDragging && this.ActualWidth > 2 * DRAG_MARGIN && this.ActualHeight > 2 * DRAG_MARGIN)
                {
                    var rect = new Rect(DRAG_MARGIN, DRAG_MARGIN, this.ActualWidth - 2 * DRAG_MARGIN, this.ActualHeight - 2 * DRAG_MARGIN);
                    if (!rect.Contains(this.lastMousePositionInView))
                    {
                        if (this.lastMousePositionInView.Y < rect.Top)
                        {
                            // The step grows with the distance past the inner edge and is capped
                            // at the margin. On a 400 px wide control the inner X range is 32 to
                            // 368; pointer X 10 gives a step of -22, and X -50 gives -32.
                            this.dragScrollDirection.Y = Math.Max(this.lastMousePositionInView.Y - rect.Top, -DRAG_MARGIN);
                        }
                        else if (this.lastMousePositionInView.Y > rect.Bottom)
                        {
                            this.dragScrollDirection.Y = Math.Min(this.lastMousePositionInView.Y - rect.Bottom, DRAG_MARGIN);
                        }
                        else
                        {
                            this.dragScrollDirection.Y = 0;
                        }

                        if (this.lastMousePositionInView.X < rect.Left)
                        {
                            this.dragScrollDirection.X = Math.Max(this.lastMousePositionInView.X - rect.Left, -DRAG_MARGIN);
                        }
                        else if (this.lastMousePositionInView.X > rect.Right)
                        {
                            this.dragScrollDirection.X = Math.Min(this.lastMousePositionInView.X - rect.Right, DRAG_MARGIN);
                        }
                        else
                        {
                            this.dragScrollDirection.X = 0;
                        }
                        if (!this.dragTimer.IsEnabled)
                        {
                            this.dragTimer.Start();
                        }
                    }
                    else
                    {
                        // Moving back inside the inner rectangle stops auto-scroll at once.
                        this.dragTimer.Stop();
                    }
                }

            }
        }

        /// <summary>
        /// Attached to the owner, so wheel input anywhere inside the editor is handled here.
        /// </summary>
        private void Owner_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (KeyboardHelper.IsCtrlOrMacPressed())
            {
                // A standard wheel notch of 120 changes the zoom by 0.4, and the result never goes
                // below 0.3.
                var increment = e.Delta / 300.0;
                this.Owner.ZoomTo(Math.Max(0.3, this.Owner.ScaleFactor.Width + increment));
                e.Handled = true;
            }
            else if (this.owner.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled)
            {
                double smallChange;
                // Scrolling down gives a negative Delta, so the test passes and the offset grows
                // by -Delta, limited to the scroll bar maximum. Scrolling up by 120 from offset 80
                // fails the test and resets the offset to 0 instead of going negative.
                if (this.VerticalScrollOffset > e.Delta)
                {
                    smallChange = -e.Delta;
                    if (this.owner.VerticalScrollBar.Value + smallChange > this.owner.VerticalScrollBar.Maximum)
                    {
                        smallChange = this.owner.VerticalScrollBar.Maximum - this.owner.VerticalScrollBar.Value;
                    }
                    this.owner.VerticalScrollBar.Value += smallChange;
                    this.VerticalScrollOffset += smallChange;
                }
                else
                {
                    this.owner.VerticalScrollBar.Value = 0;
                    this.VerticalScrollOffset = 0;
                }


                this.InvalidateLayout();
            }
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            this.Owner.OnPreviewCodeEditorMouseRightButtonDown(new PreviewCodeEditorMouseButtonEventArgs(e));

            base.OnMouseRightButtonDown(e);

            if (!e.Handled)
            {
                // A right-click inside the current selection leaves both the caret and the
                // selection alone; only a click outside moves the caret and marks the event
                // handled.
                var position = e.GetPosition(this);
                var insertPosition = this.GetPositionFromViewPoint(position);
                if (!this.Owner.Selection.ContainsPosition(insertPosition, true))
                {
                    this.Owner.CaretPosition.MoveToPosition(insertPosition);
                    e.Handled = true;
                }
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
        }

        private void Caret_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape cancels a running mouse selection, and is still forwarded to the owner like
            // every other key.
            if (e.Key == Key.Escape)
            {
                if (this.MouseSelectionHandler != null)
                {
                    this.MouseSelectionHandler.CancelSelection();
                }
            }

            this.Owner.HandlePresenterKeyDown(new PreviewCodeEditorKeyEventArgs(e));
        }

        private void CaretUI_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.Owner.HandlePresenterKeyUp(new PreviewCodeEditorKeyEventArgs(e));
        }

        private void OnOwnerChanged()
        {
            if (this.Owner == null)
            {
                return;
            }

            // A new SelectionUI is created for each owner, and the layers are built before
            // DoOnDocumentChanged, whose SetupUILayers needs the Selection layer.
            this.selectionUI = new SelectionUI(this);

            this.InitializeUILayers();

            this.Owner.MouseWheel += this.Owner_MouseWheel;
            this.owner.CaretPosition.PositionChanged += this.CaretPosition_PositionChanged;
            this.owner.CaretPosition.PositionChanging += this.CaretPosition_PositionChanging;
            this.owner.HorizontalScrollBar.Scroll += this.HorizontalScrollBar_Scroll;
            this.owner.VerticalScrollBar.Scroll += this.VerticalScrollBar_Scroll;
            this.owner.DocumentChanging += this.Owner_DocumentChanging;
            this.owner.DocumentChanged += this.Owner_DocumentChanged;
            this.owner.DocumentContentChanged += Owner_DocumentContentChanged;
            this.owner.DocumentContentChanging += Owner_DocumentContentChanging;
            this.owner.LayoutPropertiesChanged += this.Owner_LayoutPropertiesChanged;
            this.owner.FoldingChanged += this.Owner_FoldingChanged;
            this.owner.ScaleFactorChanged += this.Owner_ScaleFactorChanged;

            this.DoOnDocumentChanged();
        }

        private void OnOwnerChanging()
        {
            if (this.Owner == null)
            {
                return;
            }

            // Removes exactly the subscriptions made in OnOwnerChanged, then detaches from the old
            // owner's document.
            this.Owner.MouseWheel -= this.Owner_MouseWheel;
            this.owner.CaretPosition.PositionChanged -= this.CaretPosition_PositionChanged;
            this.owner.CaretPosition.PositionChanging -= this.CaretPosition_PositionChanging;
            this.Owner.HorizontalScrollBar.Scroll -= this.HorizontalScrollBar_Scroll;
            this.Owner.VerticalScrollBar.Scroll -= this.VerticalScrollBar_Scroll;
            this.owner.DocumentChanging -= this.Owner_DocumentChanging;
            this.owner.DocumentChanged -= this.Owner_DocumentChanged;
            this.owner.DocumentContentChanged -= Owner_DocumentContentChanged;
            this.owner.DocumentContentChanging -= Owner_DocumentContentChanging;
            this.owner.LayoutPropertiesChanged -= this.Owner_LayoutPropertiesChanged;
            this.owner.FoldingChanged -= this.Owner_FoldingChanged;
            this.owner.ScaleFactorChanged -= this.Owner_ScaleFactorChanged;

            this.DoOnDocumentChanging();
        }

        private void Owner_FoldingChanged(object sender, EventArgs e)
        {
            this.hasFoldingChange = true;
            this.InvalidateLayout();
        }

        private void Owner_LayoutPropertiesChanged(object sender, EventArgs e)
        {
            this.hasLayoutPropertiesChange = true;

            // Keeps the caret height in step with the editor font before the layout is redrawn.
            this.caretUI.SetFontSize(Owner.FontSize);

            this.InvalidateLayout();
        }

        private void Owner_DocumentChanged(object sender, EventArgs e)
        {
            this.DoOnDocumentChanged();
        }

        /// <summary>
        /// Both the changing and the changed notifications invalidate the cached context, so no
        /// redraw reuses it across an edit.
        /// </summary>
        private void Owner_DocumentContentChanged(object sender, TextContentChangedEventArgs e)
        {
            this.InvalidateContextCache();
        }

        private void Owner_DocumentContentChanging(object sender, TextContentChangingEventArgs e)
        {
            this.InvalidateContextCache();
        }

        private void InvalidateContextCache()
        {
            if (this.updateContextCache != null)
            {
                this.updateContextCache.Invalidate();
            }
        }

        private void Owner_DocumentChanging(object sender, EventArgs e)
        {
            this.DoOnDocumentChanging();
        }

        /// <summary>
        /// Each new document gets fresh mouse and keyboard selection handlers and subscribes to its
        /// text change events. The text flag forces the next arrange to redraw, after which the
        /// layers and caret are set up again.
        /// </summary>
        private void DoOnDocumentChanged()
        {
            if (this.Owner.Document != null)
            {
                this.MouseSelectionHandler = new MouseSelectionHandler(Owner.Document, this);
                this.MouseSelectionHandler.SelectionEnded += OnSelectionEnded;

                this.KeyboardSelectionHandler = new KeyboardSelectionHandler(this);
                this.owner.Document.TextContentChanging += Document_TextContentChanging;
                this.owner.Document.TextContentChanged += Document_TextContentChanged;
            }

            this.hasTextContentChange = true;
            this.InvalidateLayout();

            this.SetupUILayers();
            this.SetupCaret();
        }

        private void OnSelectionEnded(object sender, EventArgs e)
        {
            // Resets the mode so that a rectangle selection started with Alt lasts only one
            // gesture.
            this.owner.Selection.Mode = TextSelectionMode.Simple;
        }

        /// <summary>
        /// Passes the caret every layer that comes before the first one named "Selection". For a
        /// stack of Text, Highlight, Selection, Overlay the caret gets Text and Highlight.
        /// </summary>
        private void SetupCaret()
        {
            var underCaretLayers = new System.Collections.Generic.List<UILayer>();

            foreach (var layer in this.uiLayers)
            {
                if (layer.Name == "Selection")
                {
                    break;
                }
                underCaretLayers.Add(layer);
            }

            this.caretUI.SetOwnerAndUILayers(Owner, underCaretLayers);
        }

        /// <summary>
        /// Must run while Owner.Document still refers to the outgoing document; otherwise the
        /// handlers stay attached to it.
        /// </summary>
        internal void DoOnDocumentChanging()
        {
            if (this.Owner.Document != null)
            {
                this.owner.Document.TextContentChanging -= Document_TextContentChanging;
                this.owner.Document.TextContentChanged -= Document_TextContentChanged;
            }
        }
        private void Document_TextContentChanging(object sender, TextContentChangingEventArgs e)
        {
            // While this flag is set, caret moves are deferred through caretMoved until UpdateUI
            // has redrawn the new text.
            this.hasTextContentChange = true;
            this.InvalidateLayout();
        }

        private void Document_TextContentChanged(object sender, TextContentChangedEventArgs e)
        {
        }

        private void CaretPosition_PositionChanging(object sender, EventArgs e)
        {
            // With selection disabled, the keyboard handler is not told of the upcoming move.
            if (!this.owner.IsSelectionEnabled)
            {
                return;
            }

            if (this.KeyboardSelectionHandler != null)
            {
                this.KeyboardSelectionHandler.HandleDocumentCaretPositionChanging(SelectionHandlerIsShiftPressed());
            }
        }

        bool IsSelectionInProgress()
        {
            return this.MouseSelectionHandler != null && (this.MouseSelectionHandler.IsDragging || this.MouseSelectionHandler.IsClickSelecting);
        }

        private void CaretPosition_PositionChanged(object sender, EventArgs e)
        {
            // Read before the mouse handler is notified, so the keyboard handler gets the state as
            // it was when the caret moved.
            var isSelectionInProgress = this.IsSelectionInProgress();

            if (this.MouseSelectionHandler != null)
            {
                this.MouseSelectionHandler.HandleDocumentCaretPositionChanged(
                    (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control,
                    this.SelectionHandlerIsShiftPressed());
            }

            // The mouse handler is notified even when selection is disabled, but the keyboard
            // handler is not.
            if (this.KeyboardSelectionHandler != null && this.owner.IsSelectionEnabled)
            {
                this.KeyboardSelectionHandler.HandleDocumentCaretPositionChanged(isSelectionInProgress, this.SelectionHandlerIsShiftPressed());
            }

            // Scrolling right away is only valid when the layout is current; otherwise it waits
            // for the next UpdateUI.
            if (!this.hasTextContentChange && !this.hasLayoutPropertiesChange)
            {
                this.UpdateScrollOffsetFromDocumentPosition(this.owner.CaretPosition);
                this.MoveCaretUIToPosition();
            }
            else
            {
                this.caretMoved = true;
            }
        }

        /// <summary>
        /// Scrolls as little as possible to bring the caret's whole line box into view. With offset
        /// 100, a viewport height of 400, a caret top of 550 and a line height of 20, the new
        /// offset is max(min(100, 550), 571 - 400) = 171.
        /// </summary>
        internal void UpdateScrollOffsetFromDocumentPosition(CaretPosition position)
        {
            var documentPoint = this.Owner.EditorLayout.GetPointFromPosition(position);
            var viewport = new Rect(
                this.HorizontalScrollOffset, 
                this.VerticalScrollOffset, 
                this.ActualWidth / this.owner.ScaleFactor.Width, 
                this.ActualHeight / this.owner.ScaleFactor.Height);

            var lineBox = this.Owner.EditorLayout.GetLineBoxByLineNumber(position.LineNumber);
            var bottomPoint = new Point(documentPoint.X, documentPoint.Y + lineBox.Height);

            // Nothing changes when the top and the bottom of the caret line are both already
            // visible.
            if (viewport.Contains(documentPoint) && viewport.Contains(bottomPoint))
            {
                return;
            }

            var desiredVerticalScrollOffset = Math.Min(this.VerticalScrollOffset, documentPoint.Y);
            desiredVerticalScrollOffset = Math.Max(desiredVerticalScrollOffset, bottomPoint.Y + 1 - viewport.Height); 
            this.SetVerticalOffset(desiredVerticalScrollOffset);

            var desiredHorizontalScrollOffset = Math.Min(this.HorizontalScrollOffset, documentPoint.X);
            // Horizontally the caret width plays the role of the line height, so the whole caret
            // stays visible at the right edge.
            desiredHorizontalScrollOffset = Math.Max(desiredHorizontalScrollOffset, (documentPoint.X + this.caretUI.Width - viewport.Width));
            this.SetHorizontalOffset(desiredHorizontalScrollOffset);

            // The setters above already clamp to the scroll bar range; these guards keep an
            // infinite offset out of the scroll bar Value.
            if (!double.IsInfinity(this.VerticalScrollOffset))
            {
                this.Owner.VerticalScrollBar.Value = this.VerticalScrollOffset;
            }
            if (!double.IsInfinity(this.HorizontalScrollOffset))
            {
                this.Owner.HorizontalScrollBar.Value = this.HorizontalScrollOffset;
            }

            this.InvalidateLayout();
        }

        private void MoveCaretUIToPosition()
        {
            this.caretUI.UpdateUI();
        }

        private void scrollTimer_Tick(object sender, EventArgs e)
        {
            // One-shot: each burst of thumb scrolling leads to one invalidation.
            this.scrollTimer.Stop();
            this.InvalidateLayout();
        }

        /// <summary>
        /// While dragging, each tick scrolls by dragScrollDirection and replays the last pointer
        /// position, so the selection extends to whatever text is now under the pointer.
        /// </summary>
        private void dragTimer_Tick(object sender, EventArgs e)
        {
            if (this.MouseSelectionHandler == null || !this.MouseSelectionHandler.IsDragging)
            {
                this.dragTimer.Stop();
            }
            else
            {
                this.SetVerticalOffset(this.VerticalScrollOffset + this.dragScrollDirection.Y);
                this.SetHorizontalOffset(this.HorizontalScrollOffset + this.dragScrollDirection.X);

                this.MouseSelectionHandler.RegisterDocumentMouseMove(this.lastMousePositionInView, InputType.Mouse);
            }

            // Runs on every tick, including the one that stops the timer, so the final scroll and
            // selection are drawn at once.
            this.InvalidateAndUpdateLayout();
        }

        /// <summary>
        /// Clamps to the owner's vertical scroll bar range, with Minimum applied last. With Maximum
        /// 600, a request of 750 becomes 600. Layout is invalidated only when the offset changes.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            var oldValue = this.VerticalScrollOffset;
            this.VerticalScrollOffset = offset;
            this.VerticalScrollOffset = Math.Min(
                this.VerticalScrollOffset, 
                this.Owner.VerticalScrollBar.Maximum);
            this.VerticalScrollOffset = Math.Max(
                this.VerticalScrollOffset, 
                this.Owner.VerticalScrollBar.Minimum);

            this.Owner.VerticalScrollBar.Value = this.VerticalScrollOffset;

            if (oldValue != this.VerticalScrollOffset)
            {
                this.InvalidateLayout();
            }
        }

        /// <summary>
        /// Same clamping as SetVerticalOffset, against the horizontal scroll bar range.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            var oldValue = this.HorizontalScrollOffset;

            this.HorizontalScrollOffset = offset;

            this.HorizontalScrollOffset = Math.Min(
                this.HorizontalScrollOffset, 
                this.Owner.HorizontalScrollBar.Maximum);
            this.HorizontalScrollOffset = Math.Max(
                this.HorizontalScrollOffset, 
                this.owner.HorizontalScrollBar.Minimum);

            this.Owner.HorizontalScrollBar.Value = this.HorizontalScrollOffset;

            if (oldValue != this.HorizontalScrollOffset)
            {
                this.InvalidateLayout();
            }
        }

        private void Owner_ScaleFactorChanged(object sender, EventArgs e)
        {
            this.InvalidateLayout();
        }

        private void VerticalScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // The offset follows the scroll bar at once; only the redraw is delayed.
            this.VerticalScrollOffset = e.NewValue;

            // Arrow and page clicks redraw right away, while thumb tracking and other scroll types
            // go through the 15 ms timer.
            if (e.ScrollEventType == ScrollEventType.SmallIncrement
                || e.ScrollEventType == ScrollEventType.SmallDecrement
                || e.ScrollEventType == ScrollEventType.LargeIncrement
                || e.ScrollEventType == ScrollEventType.LargeDecrement)
            {
                this.InvalidateLayout();
            }
            else
            {
                if (!this.scrollTimer.IsEnabled)
                {
                    this.scrollTimer.Start();
                }
            }
        }

        private void HorizontalScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Mirrors VerticalScrollBar_Scroll for the horizontal axis.
            this.HorizontalScrollOffset = e.NewValue;

            if (e.ScrollEventType == ScrollEventType.SmallIncrement
                || e.ScrollEventType == ScrollEventType.SmallDecrement
                || e.ScrollEventType == ScrollEventType.LargeIncrement
                || e.ScrollEventType == ScrollEventType.LargeDecrement)
            {
                this.InvalidateLayout();
            }
            else
            {
                if (!this.scrollTimer.IsEnabled)
                {
                    this.scrollTimer.Start();
                }
            }
        }

        /// <summary>
        /// At scale 2 with offsets (0, 100), view point (40, 60) maps to document point (20, 130).
        /// </summary>
        public Point GetDocumentPointFromViewPoint(Point point)
        {
            var result = new Point(
                point.X / this.Owner.ScaleFactor.Width + this.HorizontalScrollOffset,
                point.Y / this.Owner.ScaleFactor.Height + this.VerticalScrollOffset);

            return result;
        }

        /// <summary>
        /// Inverse of GetDocumentPointFromViewPoint: document point (20, 130) maps back to (40, 60)
        /// with the same scale and offsets.
        /// </summary>
        public Point GetViewPointFromDocumentPoint(Point point)
        {
            var result = new Point(
                (point.X - this.HorizontalScrollOffset) * this.Owner.ScaleFactor.Width,
                (point.Y - this.VerticalScrollOffset) * this.Owner.ScaleFactor.Height);

            return result;
        }

        public void ShowDropMarker(CaretPosition position)
        {
            this.dropPositionMarker.Visibility = Visibility.Visible;
            this.MoveDropMarker(position);
        }

        public void HideDropMarker()
        {
            this.dropPositionMarker.Visibility = Visibility.Collapsed;
            this.Cursor = Cursors.IBeam;
        }

        public void MoveDropMarker(CaretPosition position)
        {
            // A hidden marker is not moved, and the cursor is left as it is.
            if (this.dropPositionMarker.Visibility != Visibility.Visible)
            {
                return;
            }

            // A drop is shown as disallowed when the target lies inside the current selection. The
            // cursor stays an arrow until HideDropMarker restores the I-beam.
            this.dropPositionMarker.IsDropAllowed = !this.Owner.Selection.ContainsPosition(position, true);
            this.Cursor = Cursors.Arrow;
            var point = this.GetDocumentPointFromPosition(position);

            Canvas.SetLeft(this.dropPositionMarker, point.X);
            Canvas.SetTop(this.dropPositionMarker, point.Y);
            // Matches the caret height, so the marker spans the same line height.
            this.dropPositionMarker.Height = this.caretUI.Height;
        }

        public Point GetDocumentPointFromPosition(CaretPosition position)
        {
            var point = this.Owner.EditorLayout.GetPointFromPosition(position);

            return point;
        }

        public Point GetViewPointFromPosition(CaretPosition position)
        {
            // Starts from the layout point and subtracts the scroll offsets.
            var point = this.Owner.EditorLayout.GetPointFromPosition(position);
            point.X -= this.HorizontalScrollOffset;
            point.Y -= this.VerticalScrollOffset;

            return point;
        }

        /// <summary>
        /// Uses the same view-to-document conversion as GetDocumentPointFromViewPoint, then asks
        /// the layout for the text position at that point.
        /// </summary>
        public CaretPosition GetPositionFromViewPoint(Point position)
        {
            var point = new Point(
                position.X / this.Owner.ScaleFactor.Width + this.HorizontalScrollOffset,
                position.Y / this.Owner.ScaleFactor.Height + this.VerticalScrollOffset);

            return this.owner.EditorLayout.GetPositionFromPoint(point);
        }

        #region ICodeEditorPresenter Members

        RadCodeEditor ICodeEditorPresenter.Editor
        {
            get { return this.owner; }
        }

        double ICodeEditorPresenter.HorizontalScrollOffset
        {
            get { return this.HorizontalScrollOffset; }
        }

        double ICodeEditorPresenter.VerticalScrollOffset
        {
            get { return this.VerticalScrollOffset; }
        }

        /// <summary>
        /// Converts the view point the same way as GetPositionFromViewPoint; if the layout finds no
        /// position, the caret is left where it is.
        /// </summary>
        public void MoveCaretToPositionInView(CaretPosition caretPosition, Point positionInView, bool moveToNextIfOutOfBox)
        {
            var positionInDocument = new Point(
                    positionInView.X / this.Owner.ScaleFactor.Width + this.HorizontalScrollOffset,
                    positionInView.Y / this.Owner.ScaleFactor.Height + this.VerticalScrollOffset);

            CaretPosition newPosition = this.owner.EditorLayout.GetPositionFromPoint(positionInDocument);
            if (newPosition != null)
            {
                caretPosition.MoveToPosition(newPosition);
            }
        }

        #endregion

        public event EventHandler ViewportChanged;

        /// <summary>
        /// Raised from the Viewport setter inside UpdateUI, so handlers see the new viewport before
        /// the layers have been redrawn.
        /// </summary>
        protected virtual void OnViewportChanged()
        {
            if (this.ViewportChanged != null)
            {
                this.ViewportChanged(this, EventArgs.Empty);
            }
        }
    }
}
