/*
 * A footer cell used in group footer rows, whose aggregate results come from the parent group
 * footer row's item. On each column change it clears its local Background and Style. It then
 * replaces the content with the column's group footer template, or a template chosen by the
 * column's selector, when one exists. A weak PropertyChanged notification for GroupFooterTemplate
 * reloads that template.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewGroupFooterCell : GridViewFooterCellBase, IWeakEventListener<PropertyChangedEventArgs>
    {
        protected internal override AggregateResultCollection AggregateResults
        {
            get
            {
                GridViewGroupFooterRow row = this.ParentRow as GridViewGroupFooterRow;
                if (row != null)
                {
                    // Yields null when the row's item is not an AggregateResultCollection.
                    return row.Item as AggregateResultCollection;
                }

                return base.AggregateResults;
            }
        }

        public GridViewGroupFooterCell() : base()
        {
            this.IsTabStop = false;
        }

        static GridViewGroupFooterCell()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewGroupFooterCell), new FrameworkPropertyMetadata(typeof(GridViewGroupFooterCell)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewGroupFooterCell));
        }

        private void Column_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GroupFooterTemplate")
            {
                this.LoadGroupFooterTemplate();
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Telerik.Windows.Automation.Peers.GridViewGroupFooterCellAutomationPeer(this);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.ChangeVisualState(false);
        }

        protected override void OnColumnChanged(GridViewColumn oldColumn, GridViewColumn newColumn)
        {
            base.OnColumnChanged(oldColumn, newColumn);

            // Clearing local values lets Background and Style come again from styles or
            // inheritance for the new column.
            this.ClearValue(BackgroundProperty);
            this.ClearValue(FrameworkElement.StyleProperty);

            this.LoadGroupFooterTemplate();
        }
    

        private void LoadGroupFooterTemplate()
        {
            if (this.Column != null)
            {
                DataTemplate template = this.Column.GroupFooterTemplate;

                // An explicit GroupFooterTemplate wins. The selector is consulted only when that
                // template is null, and it receives the current DataContext and this cell.
                if (template == null && this.Column.GroupFooterTemplateSelector != null)
                {
                    template = this.Column.GroupFooterTemplateSelector.SelectTemplate(this.DataContext, this);
                }

                if (template != null)
                {
                    // Each load creates a fresh element tree and replaces any AggregateResultsList
                    // the base class placed as content. When no template is found, the existing
                    // content is kept.
                    this.Content = template.LoadContent();
                }
            }
        }

        void IWeakEventListener<PropertyChangedEventArgs>.ReceiveWeakEvent(object sender, PropertyChangedEventArgs args)
        {
            this.Column_PropertyChanged(sender, args);
        }
    }
}
