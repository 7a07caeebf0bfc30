/*
 * A group control with a header and an expandable content part, whose IsExpanded drives visual
 * states and, when allowed, named animations played through AnimationManager. A change of
 * IsExpanded raises a cancellable Preview event, then Expanded or Collapsed, and then hands the
 * group to its parent ExpandableHeaderedItemsContainer. The container either lets the group switch
 * itself through ExpandCollapse or drives the sequence PrepareForAnimation, BeginAnimation,
 * PlayAnimation, EndAnimation. The container links and unlinks the control; while unlinked,
 * IsExpanded changes raise no events. The initial state is applied without animation when the
 * template is applied and when the control loads.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Animation;

namespace Telerik.Windows.Controls.Timeline
{
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStateGroup")]
    [TemplateVisualState(Name = "Expanded", GroupName = "ExpandStateGroup")]
    [TemplateVisualState(Name = "Collapsed", GroupName = "ExpandStateGroup")]
    [DefaultEvent("Expanded")]
    public class ExpandableHeaderedItemsControl : HeaderedItemsControl
    {
        internal const string IsExpandedPropertyName = "IsExpanded";

        internal const string ExpandAnimationName = "Expand";

        internal const string CollapseAnimationName = "Collapse";

        internal const string ResizeAnimationName = "Resize";


        public static readonly DependencyProperty IsExpandedProperty;

        public static readonly DependencyProperty ExpandModeProperty;

        public static readonly RoutedEvent CollapsedEvent;

        public static readonly RoutedEvent ExpandedEvent;

        public static readonly RoutedEvent PreviewCollapsedEvent;

        public static readonly RoutedEvent PreviewExpandedEvent;


        /// <summary>
        /// Set only while a cancelled change is being undone, so the change callback caused by the
        /// undo returns without raising events again.
        /// </summary>
        private bool isPreviewReverting;

        /// <summary>
        /// Parent container, looked up on first use by the Container property and then cached.
        /// </summary>
        private ExpandableHeaderedItemsContainer container;


        static ExpandableHeaderedItemsControl()
        {
            IsExpandedProperty = DependencyPropertyExtensions.Register(
                IsExpandedPropertyName,
                typeof(bool),
                typeof(ExpandableHeaderedItemsControl),
                new PropertyMetadata(false, OnIsExpandedChanged)
            );

            ExpandModeProperty =  DependencyPropertyExtensions.Register(                 
                "ExpandMode", 
                typeof(GroupExpandMode),
                typeof(ExpandableHeaderedItemsControl),
                new PropertyMetadata(GroupExpandMode.None)
            );
            
            CollapsedEvent = EventManager.RegisterRoutedEvent(
                "Collapsed",
                RoutingStrategy.Bubble,
                typeof(RadRoutedEventHandler),
                typeof(ExpandableHeaderedItemsControl)
            );

            ExpandedEvent = EventManager.RegisterRoutedEvent(
                "Expanded",
                RoutingStrategy.Bubble,
                typeof(RadRoutedEventHandler),
                typeof(ExpandableHeaderedItemsControl)
            );

            PreviewCollapsedEvent = EventManager.RegisterRoutedEvent(
                "PreviewCollapsed",
                RoutingStrategy.Bubble,
                typeof(RadRoutedEventHandler),
                typeof(ExpandableHeaderedItemsControl)
            );

            PreviewExpandedEvent = EventManager.RegisterRoutedEvent(
                "PreviewExpanded",
                RoutingStrategy.Bubble,
                typeof(RadRoutedEventHandler),
                typeof(ExpandableHeaderedItemsControl)
            );

            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpandableHeaderedItemsControl), new FrameworkPropertyMetadata(typeof(ExpandableHeaderedItemsControl)));
        }


        public ExpandableHeaderedItemsControl()
        {
            this.Loaded += (_, __) => 
            {
                // Here we have to set the initial expanded or collapsed state so that the attached animations will 
                // have correct IsExpanded behavior. They should not play. This is why we set the visibility explicitly.
                this.ChangeExpandCollapseStates(false);
            };
        }

        public event RadRoutedEventHandler Collapsed
        {
            add { this.AddHandler(CollapsedEvent, value); }
            remove { this.RemoveHandler(CollapsedEvent, value); }
        }

        public event RadRoutedEventHandler Expanded
        {
            add { this.AddHandler(ExpandedEvent, value); }
            remove { this.RemoveHandler(ExpandedEvent, value); }
        }

        public event RadRoutedEventHandler PreviewCollapsed
        {
            add { this.AddHandler(PreviewCollapsedEvent, value); }
            remove { this.RemoveHandler(PreviewCollapsedEvent, value); }
        }

        public event RadRoutedEventHandler PreviewExpanded
        {
            add { this.AddHandler(PreviewExpandedEvent, value); }
            remove { this.RemoveHandler(PreviewExpandedEvent, value); }
        }


        public bool IsExpanded
        {
            get { return (bool)this.GetValue(IsExpandedProperty); }
            set { this.SetValue(IsExpandedProperty, value); }
        }

        public GroupExpandMode ExpandMode
        {
            get { return (GroupExpandMode)this.GetValue(ExpandModeProperty); }
            set { this.SetValue(ExpandModeProperty, value); }
        }

        internal bool IsAnimated 
        {
            get 
            {
                // Both the global animation switch and this element's own animation setting must
                // be on.
                return AnimationManager.IsGlobalAnimationEnabled && AnimationManager.GetIsAnimationEnabled(this);
            }
        }

        internal bool IsLinked { get; set; }

        /// <summary>
        /// Besides being loaded, linked and outside design mode, the control must not be suspended;
        /// ExpandCollapseAll suspends it so that mode changes switch groups without animating.
        /// </summary>
        internal bool ShouldPlayAnimation 
        {
            get
            {
                return this.IsAnimated && this.IsLoaded && !DesignerProperties.GetIsInDesignMode(this) 
                    && this.IsLinked && !this.IsAnimationSuspended;
            }
        }

        /// <summary>
        /// True from BeginAnimation until EndAnimation; the container resumes panel children resize
        /// only when no group is still playing.
        /// </summary>
        internal bool IsPlayingAnimation { get; set; }

        internal FrameworkElement HeaderControl { get; set; }

        /// <summary>
        /// Template part named "Content"; null when the template has no such part.
        /// </summary>
        internal FrameworkElement ContentControl { get; set; }
      

        private ExpandableHeaderedItemsContainer Container
        {
            get
            {
                if (this.container == null)
                {
                    this.container = this.GetParent<ExpandableHeaderedItemsContainer>();
                }
                return this.container;
            }
        }    

        private bool IsAnimationSuspended { get; set; }
        
  
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.ContentControl = this.GetTemplateChild("Content") as FrameworkElement;
            this.HeaderControl = this.GetTemplateChild("Header") as FrameworkElement;

            // Once template parts exist, visibility and visual state are synced with IsExpanded
            // without animation.
            this.ChangeExpandCollapseStates(false);
        }

        internal void SuspendAnimation()
        {
            this.IsAnimationSuspended = true;
        }

        internal void ResumeAnimation()
        {
            this.IsAnimationSuspended = false;
        }

        /// <summary>
        /// Applies the final state immediately, before any animation plays, so that layout measured
        /// afterwards already reflects it.
        /// </summary>
        internal void PrepareForAnimation()
        {
            if (this.IsExpanded)
            {
                this.PrepareForExpandAnimation();
            }
            else
            {
                this.PrepareForCollapseAnimation();
            }
        }

        /// <summary>
        /// Content is shown even when collapsing, and pinned to startHeight so that the animation
        /// can change the height from there.
        /// </summary>
        internal void BeginAnimation(double startHeight)
        {
            this.IsPlayingAnimation = true;

            var content = this.ContentControl;
            if (content != null)
            {
                content.Visibility = Visibility.Visible;
                content.Height = startHeight;
            }
        }

        /// <summary>
        /// An unknown name plays nothing and never calls completeCallback; args reach only the
        /// resize animation.
        /// </summary>
        internal void PlayAnimation(Action completeCallback, string animationName, params object[] args)
        {
            switch (animationName)
            {
                case ExpandableHeaderedItemsControl.ExpandAnimationName:
                    this.PlayExpandAnimation(completeCallback);
                    break;
                case ExpandableHeaderedItemsControl.CollapseAnimationName:
                    this.PlayCollapseAnimation(completeCallback);
                    break;
                case ExpandableHeaderedItemsControl.ResizeAnimationName:
                    this.PlayResizeAnimation(completeCallback, args);
                    break;
            }
        }

        /// <summary>
        /// A collapsed group hides its content again after the shrink; Height NaN returns the
        /// content to automatic sizing in both cases.
        /// </summary>
        internal void EndAnimation()
        {
            this.IsPlayingAnimation = false;

            var content = this.ContentControl;
            if (content != null)
            {
                if (!this.IsExpanded)
                {
                    content.Visibility = Visibility.Collapsed;
                }

                content.Height = Double.NaN;
            }
        }

        /// <summary>
        /// Used by the container whenever it does not coordinate the animation itself.
        /// </summary>
        internal void ExpandCollapse()
        {
            this.ChangeExpandCollapseStates(this.ShouldPlayAnimation);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(ExpandableHeaderedItemsControl));
        }

        private static void OnIsExpandedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as ExpandableHeaderedItemsControl;

            if (control != null)
            {
                control.OnIsExpandedChanged();
            }
        }

        /// <summary>
        /// Example: IsExpanded goes from false to true and PreviewExpanded is raised. If a handler
        /// marks it handled, the value is set back to false. The callback for that undo exits at
        /// the isPreviewReverting check, so neither the Expanded event nor the container sees the
        /// change. Otherwise Expanded is raised and the container decides how to show the change.
        /// </summary>
        private void OnIsExpandedChanged() 
        {
            // An unlinked or container-less control accepts the new value silently; its visuals
            // are then synced only by OnApplyTemplate or Loaded.
            if (!this.IsLinked || this.Container == null)
            {
                return;
            }

            if (this.isPreviewReverting)
            {
                return; 
            }

            var previewEventArgs = new RadRoutedEventArgs(this.IsExpanded ? PreviewExpandedEvent : PreviewCollapsedEvent, this);
            this.RaiseEvent(previewEventArgs);

            if (previewEventArgs.Handled)
            {
                this.isPreviewReverting = true;
                this.IsExpanded = !this.IsExpanded;
                this.isPreviewReverting = false;
            }
            else
            {
                var routedEventArgs = new RadRoutedEventArgs(this.IsExpanded ? ExpandedEvent : CollapsedEvent, this);
                this.RaiseEvent(routedEventArgs);

                this.Container.ExpandCollapseGroup(this);
            }
        }
        

        private void ChangeExpandCollapseStates(bool isAnimated)
        {
            if (this.IsExpanded)
            {
                this.Expand(isAnimated);
            }
            else 
            {
                this.Collapse(isAnimated);
            }
        }

        private void SetExpandedState()
        {
            // useTransitions is false, so the state applies at once; any motion comes from
            // AnimationManager instead.
            VisualStateManager.GoToState(this, "Expanded", false);
        }

        private void SetCollapsedState()
        {
            VisualStateManager.GoToState(this, "Collapsed", false);
        }

        /// <summary>
        /// Content is made visible and laid out before the Expanded state is entered, so its full
        /// height is measurable by the caller.
        /// </summary>
        private void PrepareForExpandAnimation()
        {
            var content = this.ContentControl;
            if (content != null)
            {
                content.Visibility = Visibility.Visible;
                content.UpdateLayout();
            }

            this.SetExpandedState();
        }

        /// <summary>
        /// Reverse order from the expand preparation: the Collapsed state is entered first, then
        /// the content is hidden and layout is updated so that other groups' heights are final.
        /// </summary>
        private void PrepareForCollapseAnimation()
        {
            this.SetCollapsedState();

            var content = this.ContentControl;
            if (content != null)
            {
                content.Visibility = Visibility.Collapsed;
                content.UpdateLayout();
            }
        }

        private void PlayExpandAnimation(Action completeCallback)
        {
            AnimationManager.Play(this, ExpandAnimationName, completeCallback);
        }
        
        private void PlayCollapseAnimation(Action completeCallback)
        {
            AnimationManager.Play(this, CollapseAnimationName, completeCallback);
        }

        private void PlayResizeAnimation(Action completeCallback, params object[] args)
        {
            AnimationManager.Play(this, ResizeAnimationName, completeCallback, args);
        }

        private void EndCollapseAnimation()
        {
            var content = this.ContentControl;
            if (content != null)
            {
                content.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The animated expand needs no completion callback, because the content is already visible
        /// when the animation starts.
        /// </summary>
        private void Expand(bool isAnimated)
        {
            if (isAnimated)
            {
                this.PrepareForExpandAnimation();
                this.PlayExpandAnimation(null);
            }
            else
            {
                var content = this.ContentControl;
                if (content != null)
                {
                    content.Visibility = Visibility.Visible;
                }

                this.SetExpandedState();
            }
        }

        /// <summary>
        /// The Collapsed visual state is entered at once in both cases; the content is hidden after
        /// the collapse animation completes, or immediately when not animated.
        /// </summary>
        private void Collapse(bool isAnimated)
        {
            Action animationEndCallback = null;

            this.SetCollapsedState();

            if (isAnimated)
            {
                if (animationEndCallback == null) 
                {
                    animationEndCallback = () => 
                    {
                        this.EndCollapseAnimation();
                    };
                }
                
                this.PlayCollapseAnimation(animationEndCallback);
            }
            else
            {
                this.EndCollapseAnimation();
            }
        }
    }
}
