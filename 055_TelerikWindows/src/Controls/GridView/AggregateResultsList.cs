/*
 * An items control for lists of aggregate results. It stays out of the keyboard tab order and
 * takes its look from a default style keyed to its own type, which is registered both with the
 * framework and with StyleManager.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    public class AggregateResultsList : ItemsControl
    {
        public AggregateResultsList()
        {
            this.IsTabStop = false;
        }

        static AggregateResultsList()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AggregateResultsList), new FrameworkPropertyMetadata(typeof(AggregateResultsList)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(AggregateResultsList));
        }
    }
}
