/*
 * Declares a content control that is not a tab stop and that takes its default style from its own
 * type.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewIndentCell : ContentControl
    {
        public GridViewIndentCell()
        {
            this.IsTabStop = false;
        }

        static GridViewIndentCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewIndentCell), new FrameworkPropertyMetadata(typeof(GridViewIndentCell)));
        }

        /// <summary>
        /// Besides the metadata override in the static constructor, StyleManager gets the same key
        /// once base initialization has completed.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(GridViewIndentCell));
        }
    }
}
