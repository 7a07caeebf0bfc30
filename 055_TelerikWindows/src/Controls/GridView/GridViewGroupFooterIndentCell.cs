/*
 * A passive filler cell built on a content control. It is removed from tab navigation and gets its
 * whole appearance from a default style keyed to its own type, set both through framework metadata
 * and through StyleManager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewGroupFooterIndentCell : ContentControl
    {
        public GridViewGroupFooterIndentCell()
        {
            this.IsTabStop = false;
        }

        static GridViewGroupFooterIndentCell()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewGroupFooterIndentCell), new FrameworkPropertyMetadata(typeof(GridViewGroupFooterIndentCell)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewGroupFooterIndentCell));
        }
    }
}
