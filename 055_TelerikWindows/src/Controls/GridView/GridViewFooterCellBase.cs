/*
 * A shared base for footer cells. On template application and on each column change, it binds
 * DataContext through AggregatesToGroupFooterAggregatesConverter and passes the cell as the
 * converter parameter. If the cell has no content yet, it creates an AggregateResultsList whose
 * items are that converted DataContext and aligns the list to the column's FooterTextAlignment.
 * The Loaded event is passed on to the OnLoaded hook for subclasses.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public abstract class GridViewFooterCellBase : GridViewCellBase
    {
        /// <summary>
        /// Created lazily by AggregateResults and kept per cell. Subclasses may return a different
        /// collection instead.
        /// </summary>
        private AggregateResultCollection aggregateResults;

        protected GridViewFooterCellBase() : base()
        {
            this.Loaded += this.FooterCellLoaded;
        }

        protected internal virtual AggregateResultCollection AggregateResults
        {
            get
            {
                if (this.aggregateResults == null)
                {
                    this.aggregateResults = new AggregateResultCollection();
                }

                return this.aggregateResults;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.SetDataContext();
        }

        /// <summary>
        /// Removes the content only when it is still that column's Footer object, so any other
        /// content stays.
        /// </summary>
        internal void Clear(GridViewColumn column)
        {
            if (this.Content == column.Footer)
            {
                this.ClearValue(ContentProperty);
            }
        }

        protected virtual void OnLoaded()
        { }

        protected void CreateAndBindAggregateResultsList()
        {
            if (this.Content == null)
            {
                // The new list becomes the cell's content, so it inherits the cell's DataContext.
                // The binding below then makes that DataContext its ItemsSource.
                this.Content = new AggregateResultsList();

                ((FrameworkElement)this.Content).SetBinding(AggregateResultsList.ItemsSourceProperty, new System.Windows.Data.Binding("."));

                if (this.ParentDataControl != null)
                {
                    Telerik.Windows.Controls.StyleManager.SetThemeFromParent(
                        (FrameworkElement)this.Content,
                        this.ParentDataControl);
                }
            }
        }

        protected void SetDataContext()
        {
            // A binding on DataContext with no explicit source reads the parent element's
            // DataContext. The converter therefore receives the inherited value, with the cell
            // itself as its parameter.
            Binding footerAggregateBinding = new Binding(".")
            {
                Converter = new AggregatesToGroupFooterAggregatesConverter(),
                ConverterParameter = this
            };

            this.SetBinding(DataContextProperty, footerAggregateBinding);
        }

        protected override void OnColumnChanged(GridViewColumn oldColumn, GridViewColumn newColumn)
        {
            base.OnColumnChanged(oldColumn, newColumn);

            if (newColumn != null)
            {
                this.SetDataContext();

                this.CreateAndBindAggregateResultsList();
            }

            if (newColumn != null)
            {
                // When the content was already set to something other than a list, this check
                // fails and the alignment is left unchanged.
                AggregateResultsList aggregateResultsList = this.Content as AggregateResultsList;

                if (aggregateResultsList != null)
                {
                    aggregateResultsList.HorizontalAlignment = ConvertTextAlignmentToHorizontalAlignment(newColumn.FooterTextAlignment);
                }
            }
        }

        /// <summary>
        /// Justify and any other value map to Stretch.
        /// </summary>
        private static HorizontalAlignment ConvertTextAlignmentToHorizontalAlignment(TextAlignment textAlignment)
        {
            switch (textAlignment)
            {
                case TextAlignment.Left:
                    return HorizontalAlignment.Left;
                case TextAlignment.Right:
                    return HorizontalAlignment.Right;
                case TextAlignment.Center:
                    return HorizontalAlignment.Center;
                default:
                    return HorizontalAlignment.Stretch;
            }
        }

        private void FooterCellLoaded(object sender, RoutedEventArgs e)
        {
            this.OnLoaded();
        }
    }
}
