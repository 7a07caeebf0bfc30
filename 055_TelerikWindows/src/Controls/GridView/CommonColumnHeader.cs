using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.GridView.Commands;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a content control that can be used to display a column header.
    /// </summary>
    public class CommonColumnHeader : ContentControl, IExportableElement
    {
        internal Telerik.Windows.Controls.GridViewColumnGroup ColumnGroup
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the column header class.
        /// </summary>
        public CommonColumnHeader()
        {
            this.IsTabStop = false;
        }

        /// <summary>
        /// Ovverides the measuring of the header. We don't want to measure the width of the header here.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            // The width is reported as zero so the header never asks for width by its content; the
            // height is kept.
            Size size = base.MeasureOverride(availableSize);
            return new Size(0, size.Height);
        }

        static CommonColumnHeader()
        {
            // Lets the theme supply the default style for this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CommonColumnHeader), new FrameworkPropertyMetadata(typeof(CommonColumnHeader)));
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The default style key is also set through the style manager once initialized, for
            // its theming.
            StyleManager.SetDefaultStyleKey(this, typeof(CommonColumnHeader));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CommonColumnHeaderAutomationPeer(this);
        }

        #region IExportableElement Members

        /// <summary>
        /// Exporting uses the arranged width, which is zero until the header has been laid out.
        /// </summary>
        public double ExportedElementWidth
        {
            get { return this.ActualWidth; }
        }

        public int ExportedElementColumnSpan
        {
            // The column span comes from the Grid attached property set on the header.
            get { return Grid.GetColumnSpan(this); }
        }

        #endregion

        internal int RowIndex { get; set; }

        internal int ColumnIndex { get; set; }
    }
}
