/*
 * Displays one control panel item taken from its DataContext. When the template is applied, the
 * item's button content is moved into the template's drop-down button part. It is first detached
 * from any parent it still has, because an element can belong to only one parent at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls.GridView
{
    public class ControlPanelItemControl : Control
    {
        static ControlPanelItemControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ControlPanelItemControl), new FrameworkPropertyMetadata(typeof(ControlPanelItemControl)));
        }

        public ControlPanelItemControl()
        {
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Registers the same key with StyleManager, in addition to the default style key set
            // in the static constructor.
            StyleManager.SetDefaultStyleKey(this, typeof(ControlPanelItemControl));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            IControlPanelItem item = this.DataContext as IControlPanelItem;

            if (item != null && item.ButtonContent != null)
            {
                ContentControl ButtonContent = this.GetTemplateChild("PART_ControlPanelItemControlDropDownButton") as ContentControl;

                if (ButtonContent != null)
                {
                    DetachFromParent(item.ButtonContent as FrameworkElement);
                    ButtonContent.Content = item.ButtonContent;
                    TouchManager.SetIsTouchHitTestVisible(ButtonContent, false);
                }
            }
        }

        /// <summary>
        /// Frees target so it can be placed elsewhere. A ContentControl parent has its Content
        /// cleared, a ContentPresenter parent has the logical parent ContentControl cleared, and a
        /// Panel parent drops target from Children. Any other parent, or a null target, leaves it
        /// untouched.
        /// </summary>
        private static void DetachFromParent(FrameworkElement target)
        {
            if (target == null)
                return;

            DependencyObject parent = VisualTreeHelper.GetParent(target);
            ContentControl me = parent as ContentControl;
            if (me != null)
            {
                me.Content = null;
                return;
            }

            ContentPresenter cp = parent as ContentPresenter;

            if (cp != null)
            {
                ContentControl parentCC = target.Parent as ContentControl;
                parentCC.Content = null;
                return;
            }

            Panel panel = parent as Panel;

            if (panel != null)
            {
                panel.Children.Remove(target);
            }
        }
    }
}
