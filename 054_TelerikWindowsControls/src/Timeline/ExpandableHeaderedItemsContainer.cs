/*
 * Coordinates expanding and collapsing of the group containers generated for its items, following
 * GroupExpandMode. A group whose IsExpanded changed calls ExpandCollapseGroup. In Single mode the
 * other groups are collapsed first. In Multiple mode, when animation is allowed, the group plays
 * its expand or collapse animation, and every other expanded group whose content height changed
 * plays a resize animation. Panel children resize stays suspended during that run until
 * EndGroupAnimation finds no group still animating. Changing the mode switches all groups at once
 * without animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Animation;

namespace Telerik.Windows.Controls.Timeline
{
    public class ExpandableHeaderedItemsContainer : ItemsControl
    {
        public static readonly DependencyProperty GroupExpandModeProperty =
            DependencyPropertyExtensions.Register(GroupExpandModePropertyName, typeof(GroupExpandMode), typeof(ExpandableHeaderedItemsContainer), new PropertyMetadata(GroupExpandMode.None, OnGroupExpandModeChanged)
            );

        internal const string GroupExpandModePropertyName = "GroupExpandMode";

        public GroupExpandMode GroupExpandMode
        {
            get { return (GroupExpandMode)GetValue(GroupExpandModeProperty); }
            set { SetValue(GroupExpandModeProperty, value); }
        }

        internal void ExpandCollapseGroup(ExpandableHeaderedItemsControl group)
        {
            var mode = this.GroupExpandMode;
            var groupIsExpanded = group.IsExpanded;

            // Single mode: every other group gets IsExpanded false, and each one re-enters this
            // method through its own change handling as a collapsed group.
            if (groupIsExpanded && mode == GroupExpandMode.Single) 
            {
                this.CollapseAllAnimated(group);
            }

            // Other modes, or a group that may not animate, switch through the group's own
            // ExpandCollapse instead.
            if (group.ShouldPlayAnimation && mode == GroupExpandMode.Multiple)
            {
                // Heights must be captured before PrepareExpandCollapseAnimation updates layout;
                // read afterwards they would equal the new heights and no resize would be
                // detected.
                var expandedGroupsStartHeight = this.GetExpandedGroupsStartHeight(group);

                this.PrepareExpandCollapseAnimation(group);

                var resizeAnimations = BeginResizeAnimations(expandedGroupsStartHeight);

                // A collapse animation is started before the resize animations, an expand
                // animation after them.
                if (!groupIsExpanded)
                {
                    this.RunCollapseAnimation(group);
                }

                this.RunResizeAnimations(resizeAnimations);

                if (groupIsExpanded)
                {
                    this.RunExpandAnimation(group);
                }

            }
            else
            {
                group.ExpandCollapse();
            }
        }

        internal void ExpandAll()
        {
            this.ExpandCollapseAll(true);
        }

        internal void CollapseAll()
        {
            this.ExpandCollapseAll(false);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var dataItemGroup = item as TimelineDataItemGroup;
            var container = element as ExpandableHeaderedItemsControl;

            if (container != null)
            {
                // Items that are not keyed groups, and all items in None mode, start expanded; the
                // rest keep their current IsExpanded, false by default.
                if (dataItemGroup == null || dataItemGroup.GroupKey == null || this.GroupExpandMode == GroupExpandMode.None)
                {
                    container.IsExpanded = true;
                }
                // Linking after setting IsExpanded means this initial state raises no events and
                // does not call back into ExpandCollapseGroup.
                container.IsLinked = true;
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var container = element as ExpandableHeaderedItemsControl;

            if (container != null) 
            {
                // Unlinking stops later IsExpanded changes on the released container from raising
                // events or reaching this container.
                container.IsLinked = false;
            }

            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Compares each captured height with the content's current ActualHeight: 120 captured and
        /// 80 now pins the content at Height 120 and records {120, 80}; groups whose height is
        /// unchanged get no animation.
        /// </summary>
        private static Dictionary<ExpandableHeaderedItemsControl, double[]> BeginResizeAnimations(Dictionary<ExpandableHeaderedItemsControl, double> expandedGroups)
        {
            var resizeAnimations = new Dictionary<ExpandableHeaderedItemsControl, double[]>();

            foreach (var expandedGroup in expandedGroups)
            {
                var group = expandedGroup.Key;
                var oldHeight = expandedGroup.Value;
                var newHeight = group.ContentControl.ActualHeight;

                if (oldHeight != newHeight)
                {
                    group.BeginAnimation(oldHeight);

                    resizeAnimations.Add(group, new double[] { oldHeight, newHeight });
                }
            }

            return resizeAnimations;
        }

        private static void OnGroupExpandModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var container = sender as ExpandableHeaderedItemsContainer;

            if (container != null)
            {
                container.OnGroupExpandModeChanged();
            }
        }

        /// <summary>
        /// None has no collapsed groups, so all groups expand; Single and Multiple both start with
        /// all groups collapsed.
        /// </summary>
        private void OnGroupExpandModeChanged()
        {
            if (this.GroupExpandMode == GroupExpandMode.None)
            {
                this.ExpandAll();
            }
            else 
            {
                this.CollapseAll();
            }
        }

        /// <summary>
        /// The foreach casts each panel child to ExpandableHeaderedItemsControl. Suspending
        /// animation around the change makes the resulting ExpandCollapseGroup call switch the
        /// group instantly.
        /// </summary>
        private void ExpandCollapseAll(bool expand)
        {
            var panel = this.GetItemsPanel();
            if (panel != null)
            {
                foreach (ExpandableHeaderedItemsControl child in panel.Children)
                {
                    if (child != null)
                    {
                        child.SuspendAnimation();
                        child.IsExpanded = expand;
                        child.ResumeAnimation();
                    }
                }
            }
        }

        /// <summary>
        /// Only sets IsExpanded; whether each child animates is decided by its own change handling.
        /// </summary>
        private void CollapseAllAnimated(ExpandableHeaderedItemsControl groupToSkip)
        {
            var panel = this.GetItemsPanel();

            if (panel != null)
            {
                ExpandableHeaderedItemsControl child;

                foreach (var currenChild in panel.Children) 
                {
                    child = currenChild as ExpandableHeaderedItemsControl;

                    if (child != null && child != groupToSkip)
                    {
                        child.IsExpanded = false;
                    }
                }
            }
        }

        /// <summary>
        /// Empty unless the panel is a TimelineItemGroupsPanel; groups without a content part are
        /// skipped.
        /// </summary>
        private Dictionary<ExpandableHeaderedItemsControl, double> GetExpandedGroupsStartHeight(ExpandableHeaderedItemsControl groupToSkip)
        {
            var expandedGroups = new Dictionary<ExpandableHeaderedItemsControl, double>();

            var panel = this.GetItemsPanel() as TimelineItemGroupsPanel;
            if (panel != null)
            {
                foreach (ExpandableHeaderedItemsControl child in panel.Children)
                {
                    if (groupToSkip != child && child.IsExpanded && child.ContentControl != null)
                    {
                        var height = child.ContentControl.ActualHeight;
                        expandedGroups.Add(child, height);
                    }
                }
            }

            return expandedGroups;
        }

        /// <summary>
        /// The group's final state is applied first so that layout reflects it; children resize
        /// stays suspended until EndGroupAnimation resumes it.
        /// </summary>
        private void PrepareExpandCollapseAnimation(ExpandableHeaderedItemsControl group)
        {
            group.PrepareForAnimation();

            var panel = this.GetItemsPanel() as TimelineItemGroupsPanel;
            if (panel != null)
            {
                panel.SuspendChildrenResize();
            }
        }

        /// <summary>
        /// Shared completion callback for all three animation kinds: only the last animation to
        /// finish, when no group reports IsPlayingAnimation any more, resumes children resize.
        /// </summary>
        private void EndGroupAnimation(ExpandableHeaderedItemsControl group)
        {
            group.EndAnimation();

            var panel = this.GetItemsPanel() as TimelineItemGroupsPanel;
            if (panel != null)
            {
                var groups = panel.ChildrenOfType<ExpandableHeaderedItemsControl>();

                if (!groups.Any(child => child.IsPlayingAnimation))
                {
                    panel.ResumeChildrenResize();
                }
            }
        }

        private void RunCollapseAnimation(ExpandableHeaderedItemsControl group)
        {
            group.BeginAnimation(group.ContentControl != null ? group.ContentControl.ActualHeight : 0);
            group.PlayAnimation(() => this.EndGroupAnimation(group), ExpandableHeaderedItemsControl.CollapseAnimationName);
        }

        private void RunExpandAnimation(ExpandableHeaderedItemsControl group)
        {
            group.BeginAnimation(0);
            group.PlayAnimation(() => this.EndGroupAnimation(group), ExpandableHeaderedItemsControl.ExpandAnimationName);
        }

        /// <summary>
        /// Each {old, new} array is passed as the single argument of the resize animation.
        /// </summary>
        private void RunResizeAnimations(Dictionary<ExpandableHeaderedItemsControl, double[]> resizeAnimations)
        {
            foreach (var resizeAnimation in resizeAnimations)
            {
                var group = resizeAnimation.Key;
                var newHeight = resizeAnimation.Value;

                group.PlayAnimation(() => this.EndGroupAnimation(group), ExpandableHeaderedItemsControl.ResizeAnimationName, newHeight);
            }
        }
    }
}
