/*
 * Holds the three values a control panel entry needs: the element shown when the entry is
 * expanded, the element placed on its drop-down button, and that button's tooltip. The setters
 * only store the value and raise no change notification, so values must be set before the item is
 * displayed.
 */
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{       
    public class ControlPanelItem : IControlPanelItem
    {
        object content;
        object buttonContent;
        string buttonTooltip;

        public ControlPanelItem()
        {
        }

        /// <summary>
        /// Actual control in the item panel, when expanded.
        /// </summary>
        public object Content
        {
            get { return this.content; }
            set
            {
                this.content = value;
            }
        }

        /// <summary>
        /// Control that opens the item panel.
        /// </summary>
        public object ButtonContent
        {
            get { return this.buttonContent; }
            set
            {
                this.buttonContent = value;
            }
        }

        public string ButtonTooltip
        {
            get
            {
                return this.buttonTooltip;
            }
            set
            {
                this.buttonTooltip = value;
            }
        }
    }
}
