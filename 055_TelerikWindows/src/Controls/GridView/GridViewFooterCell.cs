/*
 * A footer cell that shows the data control's aggregate results and follows its column's footer
 * settings. A TextAlignment set on the cell is stored in a private field and turned into
 * HorizontalContentAlignment. PrepareCellTextProperties later lets that cell value override the
 * column's FooterTextAlignment and writes it back to the column. NotifyPropertyChanged receives
 * column property changes and copies footer alignment, content, style and background from the
 * owning column, ignoring notifications from other columns.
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
    public class GridViewFooterCell : GridViewFooterCellBase
    {
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(GridViewFooterCell), new PropertyMetadata(TextAlignment.Left, TextAlgnmentPropertyChanged));

        /// <summary>
        /// Uses the parent data control's collection instead of the base class's lazily created
        /// one. Returns null while the cell is not attached to a data control.
        /// </summary>
        protected internal override AggregateResultCollection AggregateResults
        {
            get
            {
                if (this.ParentDataControl != null)
                {
                    return this.ParentDataControl.AggregateResults;
                }

                return null;
            }
        }

        /// <summary>
        /// Stays null until TextAlignment changes on this cell, and once set it makes the cell's
        /// alignment win over the column's. Setting Left while the property still holds its default
        /// Left raises no change, so the field remains null.
        /// </summary>
        private TextAlignment? textAlignment = null;

        public GridViewFooterCell() : base()
        {
            this.IsTabStop = false;
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return (TextAlignment)this.GetValue(GridViewFooterCell.TextAlignmentProperty);
            }
            set
            {
                this.SetValue(GridViewFooterCell.TextAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Maps Left, Center and Right to the matching HorizontalAlignment, and Justify falls
        /// through to Stretch. Example: setting Right stores Right in textAlignment and
        /// right-aligns the content.
        /// </summary>
        private static void TextAlgnmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalAlignment alignment = HorizontalAlignment.Stretch;
            GridViewFooterCell cell = d as GridViewFooterCell;
            TextAlignment value = (TextAlignment)e.NewValue;
            if (value == TextAlignment.Center)
            {
                alignment = HorizontalAlignment.Center;
            }
            else if (value == TextAlignment.Left)
            {
                alignment = HorizontalAlignment.Left;
            }
            else if (value == TextAlignment.Right)
            {
                alignment = HorizontalAlignment.Right;
            }

            cell.textAlignment = value;
            cell.HorizontalContentAlignment = alignment;
        }

        static GridViewFooterCell()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewFooterCell), new FrameworkPropertyMetadata(typeof(GridViewFooterCell)));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GridViewFooterCellAutomationPeer(this);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(GridViewFooterCell));
        }

        /// <summary>
        /// Every column notification is handled the same way, whatever the propertyName and target.
        /// </summary>
        internal override void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            this.NotifyPropertyChanged(d, e);
        }

        internal void NotifyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewColumn senderColumn = d as GridViewColumn;

            // Only notifications from this cell's own column are applied. Senders that are not
            // columns pass this check.
            if (senderColumn != null && senderColumn != this.Column)
            {
                return;
            }

            // Footer alignment is recomputed rather than copied, so a cell-level TextAlignment
            // still takes precedence.
            if (e.Property == GridViewColumn.FooterTextAlignmentProperty)
            {
                this.PrepareCellTextProperties();
                return;
            }
            else if (e.Property == GridViewColumn.FooterProperty)
            {
                this.Content = senderColumn.Footer;
                return;
            }
            else if (e.Property == GridViewColumn.FooterCellStyleProperty)
            {
                this.Style = senderColumn.FooterCellStyle;
                return;
            }
            else if (e.Property == GridViewColumn.BackgroundProperty)
            {
                this.Background = senderColumn.Background;
            }
        }

        /// <summary>
        /// Resolves the effective alignment: the cell's stored TextAlignment if it has one,
        /// otherwise the column's FooterTextAlignment. Example: a column set to Right with no cell
        /// value gives HorizontalAlignment.Right. A cell value of Center first sets the column's
        /// FooterTextAlignment to Center and then gives Center. Does nothing while the cell has no
        /// column.
        /// </summary>
        internal void PrepareCellTextProperties()
        {
            if (this.Column != null)
            {
                HorizontalAlignment alignment = HorizontalAlignment.Stretch;
                TextAlignment value = this.Column.FooterTextAlignment;

                if (this.textAlignment != null)
                {
                    this.Column.FooterTextAlignment = (TextAlignment)this.textAlignment;
                    value = (TextAlignment)this.textAlignment;
                }

                if (value == TextAlignment.Center)
                {
                    alignment = HorizontalAlignment.Center;
                }
                else if (value == TextAlignment.Left)
                {
                    alignment = HorizontalAlignment.Left;
                }
                else if (value == TextAlignment.Right)
                {
                    alignment = HorizontalAlignment.Right;
                }

                // Assigns only when the value actually differs, which avoids a redundant property
                // change.
                if (this.Column != null && this.HorizontalContentAlignment != alignment)
                {
                    this.HorizontalContentAlignment = alignment;
                }
            }
        }
    }
}
