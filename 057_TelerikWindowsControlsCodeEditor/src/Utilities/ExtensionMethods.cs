/*
 * Extension helpers for layout, color and tree work. The rectangle helpers test overlap, and the
 * line variant ignores rectangles that only share a horizontal edge. The TextBlock helpers measure
 * the block with unbounded space before reading DesiredSize or BaselineOffset, so each value
 * reflects the block's natural size. The color helpers darken or lighten the RGB channels with
 * clamping. IsAncestorOf walks up the visual tree, falling back to the logical tree.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.CodeEditor.UI.TextRendering;

#endregion

namespace Telerik.Windows.Controls.CodeEditor.Utilities
{
    internal static class ExtensionMethods
    {
        public static Size GetSize(this Rect rect)
        {
            return new Size(rect.Width, rect.Height);
        }

        /// <summary>
        /// Rect is a struct, so Intersect shrinks only this local copy and the caller's rect is
        /// unchanged. WPF treats touching edges as intersecting: only a true gap yields Rect.Empty,
        /// so rects that share a border return true.
        /// </summary>
        public static bool IntersectsWith(this Rect rect, Rect rect1)
        {
            rect.Intersect(rect1);
            return !rect.IsEmpty;
        }

        /// <summary>
        /// Stacked line rects share edges, so a plain intersection test would report a match. For
        /// example, (0,0,100,20) and (0,20,100,20) intersect in a zero-height rect, but
        /// first.Bottom 20 equals second.Top 20, so this method returns false.
        /// </summary>
        public static bool IntersectsWithLineRect(this Rect first, Rect second)
        {
            return first.IntersectsWith(second) && first.Bottom != second.Top && first.Top != second.Bottom;
        }

        /// <summary>
        /// Calling Measure with infinite width and height sets DesiredSize to the block's
        /// unwrapped, unconstrained size; without it, DesiredSize could be stale or zero.
        /// </summary>
        public static Size GetSize(this TextBlock block)
        {
            block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return block.DesiredSize;
        }

        /// <summary>
        /// Uses a default step of 24 per channel.
        /// </summary>
        public static Color Darker(this Color color)
        {
            return Darker(color, 24);
        }

        /// <summary>
        /// Color is a struct passed by value, so only the returned copy changes. Alpha is never
        /// touched.
        /// </summary>
        public static Color Darker(this Color color, byte faktor)
        {
            // The byte subtraction is promoted to int, so it can go below zero without wrapping,
            // and the channel is clamped at 0. For example, R=10 with factor 24 gives -14, so R
            // becomes 0.
            if (color.R - faktor >= 0)
            {
                color.R -= faktor;
            }
            else
            {
                color.R = 0;
            }
            
            if (color.G - faktor >= 0)
            {
                color.G -= faktor;
            }
            else
            {
                color.G = 0;
            }
            
            if (color.B - faktor >= 0)
            {
                color.B -= faktor;
            }
            else
            {
                color.B = 0;
            }
            return color;
        }

        /// <summary>
        /// Uses a default step of 24 per channel.
        /// </summary>
        public static Color Lighter(this Color color)
        {
            return Lighter(color, 24);
        }

        /// <summary>
        /// Each channel is clamped at 255, and alpha is left unchanged. For example, G=240 plus 24
        /// is 264, so G becomes 255. A sum of exactly 255 takes the else branch, which gives the
        /// same result.
        /// </summary>
        public static Color Lighter(this Color color, byte faktor)
        {
            if (color.R + faktor < 255)
            {
                color.R += faktor;
            }
            else
            {
                color.R = 255;
            }
         
            if (color.G + faktor < 255)
            {
                color.G += faktor;
            }
            else
            {
                color.G = 255;
            }
               
            if (color.B + faktor < 255)
            {
                color.B += faktor;
            }
            else
            {
                color.B = 255;
            }
            return color;
        }

        /// <summary>
        /// An element counts as its own ancestor. A null element that differs from target throws,
        /// and a non-UIElement element returns false without any walk.
        /// </summary>
        public static bool IsAncestorOf(this UIElement target, DependencyObject element)
        {
            if (target == element)
            {
                return true;
            }
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            if (element is UIElement)
            {
                DependencyObject current = element;
                do
                {
                    // When there is no visual parent, as at the root of a detached or popup tree,
                    // the walk moves to the FrameworkElement's logical Parent instead, so the
                    // search can cross into the logical tree. The loop ends at the first null
                    // parent.
                    DependencyObject parent = VisualTreeHelper.GetParent(current);
                    FrameworkElement frameworkElement = current as FrameworkElement;
                    if ((parent == null) && (frameworkElement != null))
                    {
                        current = frameworkElement.Parent;
                    }
                    else
                    {
                        current = parent;
                    }
                    if (current == target)
                    {
                        return true;
                    }
                }
                while (current != null);
            }
            return false;
        }

        public static double GetWidth(this TextBlock block)
        {
            block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return block.DesiredSize.Width;
        }

        public static double GetWidth(this RadTextBlock block)
        {
            block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return block.DesiredSize.Width;
        }

        public static double GetHeight(this TextBlock block)
        {
            block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return block.DesiredSize.Height; 
        }

        /// <summary>
        /// Measures first so BaselineOffset is read after layout of the text.
        /// </summary>
        internal static double GetBaselineOffset(this TextBlock textBlock)
        {
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return textBlock.BaselineOffset;
        }

        /// <summary>
        /// Appends items at the tail in enumeration order; an empty sequence leaves the list
        /// unchanged.
        /// </summary>
        public static void AddRange<T>(this LinkedList<T> list, IEnumerable<T> values)
        {
            foreach (var value in values)
            {
                list.AddLast(value);
            }
        }
    }
}
