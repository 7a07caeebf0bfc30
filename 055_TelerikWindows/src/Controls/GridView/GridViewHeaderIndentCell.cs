/*
 * Declares a content control that Tab navigation skips and whose default style is keyed to its own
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
    public class GridViewHeaderIndentCell : ContentControl
    {
        public GridViewHeaderIndentCell()
        {
            this.IsTabStop = false;
        }

        static GridViewHeaderIndentCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewHeaderIndentCell), new FrameworkPropertyMetadata(typeof(GridViewHeaderIndentCell)));
        }

        /// <summary>
        /// The style key is set twice: through WPF style metadata in the static constructor, and
        /// through StyleManager after base initialization has run.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(GridViewHeaderIndentCell));
        }
    }
}
