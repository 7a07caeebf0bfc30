/*
 * A cell that shows one aggregate result. Assigning AggregateResult makes that result the cell's
 * DataContext, so template bindings resolve against it. It also copies the result's function name
 * into AggregateName. The cell stays out of the tab order and gets its default style through both
 * the framework style key and StyleManager.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewAggregateResultCell : GridViewCellBase
    {
        public static readonly DependencyProperty AggregateNameProperty = DependencyProperty.Register("AggregateName", typeof(string), typeof(GridViewAggregateResultCell), null);
        public static readonly DependencyProperty AggregateResultProperty = DependencyProperty.Register("AggregateResult", typeof(AggregateResult), typeof(GridViewAggregateResultCell), new PropertyMetadata(AggregateResultPropertyChanged));

        public GridViewAggregateResultCell()
        {
            this.IsTabStop = false;
        }

        /// <summary>
        /// Runs on every change of AggregateResult. The DataContext is always replaced, even with
        /// null. AggregateName is refreshed only for a non-null result, so clearing the result
        /// leaves the last function name in place.
        /// </summary>
        private static void AggregateResultPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewAggregateResultCell)target).DataContext = e.NewValue;
            if (e.NewValue != null)
            {
                ((GridViewAggregateResultCell)target).AggregateName = ((AggregateResult)e.NewValue).FunctionName;
            }
        }

        static GridViewAggregateResultCell()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewAggregateResultCell), new FrameworkPropertyMetadata(typeof(GridViewAggregateResultCell)));
        }

        /// <summary>
        /// The change callback normally fills this from AggregateResult.FunctionName, but it is an
        /// ordinary dependency property and can also be set directly.
        /// </summary>
        public string AggregateName
        {
            get
            {
                return (string)this.GetValue(GridViewAggregateResultCell.AggregateNameProperty);
            }
            set
            {
                this.SetValue(GridViewAggregateResultCell.AggregateNameProperty, value);
            }
        }

        public AggregateResult AggregateResult
        {
            get
            {
                return (AggregateResult)this.GetValue(GridViewAggregateResultCell.AggregateResultProperty);
            }
            set
            {
                this.SetValue(GridViewAggregateResultCell.AggregateResultProperty, value);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewAggregateResultCell));
        }
    }
}
