/*
 * Adapts a RadPropertyGrid to touch input. RegisterTouch creates an instance that holds the grid
 * weakly and hands it to TouchManager. On later layout passes it finds the first ScrollViewer
 * under the grid's items presenter and turns off touch hit testing on that viewer's scroll bars. A
 * tap goes first to the elements under the point that carry a touch behavior. If there are none,
 * the grid is told which field element is under the point, and any group expander or grouping
 * radio button there is toggled. Swipes and inertia move the cached scroll viewer by each
 * gesture's offset.
 */
namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    using Telerik.Windows.Input.Touch;
    using Telerik.Windows.Input.Touch.Arguments;
    using Telerik.Windows.Input.Touch.TouchableElements;
    using Telerik.Windows.Touch.Behaviors;

    internal class PropertyGridTouchableElement : ITapTouchableElement, ISwipeWithInertiaTouchableElement
    {
        /// <summary>
        /// Both references are weak, so this object does not by itself keep the grid or its scroll
        /// viewer alive.
        /// </summary>
        private System.WeakReference ownerRef;
        private System.WeakReference scrollViewerRef;

        public UIElement Owner
        {
            get
            {
                return this.ownerRef.Target as UIElement;
            }
            set
            {
                // The first set creates the weak reference; later sets only retarget it.
                if (this.ownerRef == null)
                {
                    this.ownerRef = new System.WeakReference(value);
                }
                else
                {
                    this.ownerRef.Target = value;
                }
            }
        }

        /// <summary>
        /// Owner must be a RadPropertyGrid, because the members that use this property dereference
        /// it without a null check.
        /// </summary>
        private RadPropertyGrid PropertyGrid
        {
            get
            {
                return this.Owner as RadPropertyGrid;
            }
        }

        public ScrollViewer ScrollViewer
        {
            get
            {
                // Looks the viewer up again when nothing is cached or the cached target is gone;
                // if the lookup finds no viewer, the getter returns null.
                if (this.scrollViewerRef == null || !this.scrollViewerRef.IsAlive)
                {
                    // Requires the grid's ItemsPresenter to exist by the time scrolling first
                    // needs the viewer.
                    var viewer = this.PropertyGrid.ItemsPresenter.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                    this.scrollViewerRef = new System.WeakReference(viewer);
                }

                return this.scrollViewerRef.Target as ScrollViewer;
            }

            set
            {
                if (this.scrollViewerRef == null)
                {
                    this.scrollViewerRef = new System.WeakReference(value);
                }
                else
                {
                    this.scrollViewerRef.Target = value;
                }
            }
        }

        public PropertyGridTouchableElement(UIElement owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// The new instance is not returned; afterwards it is reached only through TouchManager and
        /// the LayoutUpdated subscription.
        /// </summary>
        public static void RegisterTouch(UIElement owner)
        {
            var touchableElement = new PropertyGridTouchableElement(owner);
            TouchManager.RegisterTouchableElement(touchableElement);
            // Subscribed after registration, so scroll bars are configured on a later layout pass
            // once the template has produced them.
            touchableElement.PropertyGrid.LayoutUpdated += touchableElement.LayoutUpdated;
        }

        private void LayoutUpdated(object sender, System.EventArgs e)
        {
            // Before the template is applied there is no presenter, so the handler waits for a
            // later pass.
            if (this.PropertyGrid.ItemsPresenter != null)
            {
                var scrollViewer = this.PropertyGrid.ItemsPresenter.ChildrenOfType<ScrollViewer>().FirstOrDefault();

                if (scrollViewer != null)
                {
                    var scrollBars = scrollViewer.ChildrenOfType<ScrollBar>();
                    foreach (var scrollBar in scrollBars)
                    {
                        TouchManager.SetIsTouchHitTestVisible(scrollBar, false);
                    }

                    // Unsubscribes only once a scroll viewer was found, so passes that found no
                    // presenter or viewer try again next time.
                    this.PropertyGrid.LayoutUpdated -= this.LayoutUpdated;
                }
            }
        }

        public bool CanTap
        {
            get
            {
                return true;
            }
        }

        public bool CanTapAndMove
        {
            get
            {
                return true;
            }
        }

        public void TapDown(TapDownArguments args)
        {
            ApplicationHelper.GetRootVisual(this.Owner);
            Point position = args.Position;
            // Lazy query of the elements under the touch point that have a touch behavior
            // attached; it is enumerated once by Count and again by the handler.
            IEnumerable<UIElement> behavioralElements = this.PropertyGrid.GetElementsInHostCoordinates<UIElement>(position).Where(x => TouchInteraction.GetBehavior(x) != null);

            if (behavioralElements.Count() > 0)
            {
                this.HandleBehavioralElementsTapDown(behavioralElements, position, args.Taps);
            }
            else
            {
                // Choose the element with the fewest child elements if more fields apply.
                FrameworkElement fieldElement = this.PropertyGrid
                    .GetElementsInHostCoordinates<FrameworkElement>(args.Position)
                    .OrderBy(x => x.ChildrenOfType<FrameworkElement>().Count()).FirstOrDefault();

                // fieldElement is null when no element lies under the point, and it is passed on
                // as is.
                this.PropertyGrid.OnTapDown(fieldElement);

                // Both checks use the same point after OnTapDown, and each acts only when its
                // named template part is hit.
                this.HandleGroupExpanderTapDown(position);
                this.HandleIsGroupedRadioButtonsTapDown(position);
            }
        }

        private void HandleIsGroupedRadioButtonsTapDown(Point position)
        {
            // Matches template parts by name: "groupButton" turns grouping on and "sortButton"
            // turns it off; if both lie under the point, grouping wins.
            var groupedRadioBtn = this.PropertyGrid
                    .GetElementsInHostCoordinates<RadRadioButton>(position).FirstOrDefault(x => x.Name == "groupButton");

            var nonGroupedRadioBtn = this.PropertyGrid
                    .GetElementsInHostCoordinates<RadRadioButton>(position).FirstOrDefault(x => x.Name == "sortButton");

            if (groupedRadioBtn != null)
            {
                this.PropertyGrid.IsGrouped = true;
            }
            else if (nonGroupedRadioBtn != null)
            {
                this.PropertyGrid.IsGrouped = false;
            }
        }

        private void HandleGroupExpanderTapDown(Point position)
        {
            // Only a button named "expandCollapseButton" is toggled, and only when IsChecked has a
            // value; a null state is left unchanged.
            ToggleButton groupExpanderButton = this.PropertyGrid
                    .GetElementsInHostCoordinates<ToggleButton>(position).FirstOrDefault(x => x.Name == "expandCollapseButton");

            if (groupExpanderButton != null)
            {
                bool? isChecked = groupExpanderButton.IsChecked;

                if (isChecked.HasValue)
                {
                    groupExpanderButton.IsChecked = !groupExpanderButton.IsChecked.Value;
                }
            }
        }

        /// <summary>
        /// Behaviors are tried in hit-test order; the first one that sets Handled stops the loop
        /// and has Handled reset to false, so it does not stay set for its next tap.
        /// </summary>
        private void HandleBehavioralElementsTapDown(IEnumerable<UIElement> behavioralElements, Point position, int taps)
        {           
            foreach (var element in behavioralElements)
            {
                var behavior = TouchInteraction.GetBehavior(element);
                behavior.TapDown(position, taps);

                if (behavior.Handled)
                {
                    behavior.Handled = false;
                    break;
                }
            }
        }

        public void TapMove(TapMoveArguments args)
        {
        }

        public void TapUp(TapUpArguments args)
        {
        }

        /// <summary>
        /// Every position counts as inside, so this element accepts touches anywhere it is asked
        /// about.
        /// </summary>
        public bool IsTouchInside(Point position)
        {
            return true;
        }

        #region ITouchableElement
        public string Name
        {
            get
            {
                // Owner must be a FrameworkElement here, as the cast result is used without a null
                // check.
                return (this.Owner as FrameworkElement).Name;
            }
        }
        #endregion

        #region ISwipeTouchableElement

        public bool CanSwipeHorizontally
        {
            get
            {
                return true;
            }
        }

        public bool CanSwipeVertically
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Inertia and swipe in each direction share one rule: new offset is the current offset
        /// plus args.Offset, e.g. 120 plus -30 scrolls to 90.
        /// </summary>
        public void HorizontalInertia(InertiaArguments args)
        {
            this.ScrollViewer.ScrollToHorizontalOffset(this.ScrollViewer.HorizontalOffset + args.Offset);
        }

        public void VerticalInertia(InertiaArguments args)
        {
            this.ScrollViewer.ScrollToVerticalOffset(this.ScrollViewer.VerticalOffset + args.Offset);
        }
       
        public void HorizontalSwipe(SwipeArguments args)
        {
            this.ScrollViewer.ScrollToHorizontalOffset(this.ScrollViewer.HorizontalOffset + args.Offset);
        }

        public void SwipeFinished(SwipeFinishedArguments args)
        {
        }

        /// <summary>
        /// Refreshes the cached viewer at the start of each swipe; if none is found, the null
        /// target makes the getter look it up again on first use.
        /// </summary>
        public void SwipeStarted(SwipeStartedArguments args)
        {
            this.ScrollViewer = this.PropertyGrid.ItemsPresenter.ChildrenOfType<ScrollViewer>().FirstOrDefault();
        }

        public void VerticalSwipe(SwipeArguments args)
        {
            this.ScrollViewer.ScrollToVerticalOffset(this.ScrollViewer.VerticalOffset + args.Offset);
        }
        #endregion
    }
}
