/*
 * A content control with no behavior of its own. It stays out of the tab order, and its appearance
 * comes entirely from a default style keyed to its type, registered with both the framework and
 * StyleManager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewFooterIndentCell : ContentControl
    {
        public GridViewFooterIndentCell()
        {
            this.IsTabStop = false;
        }

        static GridViewFooterIndentCell()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewFooterIndentCell), new FrameworkPropertyMetadata(typeof(GridViewFooterIndentCell)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewFooterIndentCell));
        }
    }
}
