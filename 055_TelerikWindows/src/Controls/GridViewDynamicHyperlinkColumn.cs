using System;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Constructs hyperlinks from a MemberPath provided by the user.
    /// Example:
    /// GridViewDynamicHyperlinkColumn hcol = new GridViewDynamicHyperlinkColumn();
    /// hcol.NavigateUrlMemberPaths = "ID";
    /// hcol.NavigateUrlFormatString = "http://www.contoso.com?ID={0}";
    /// hcol.TargetName = "_blank";
    /// </summary>
    public class GridViewDynamicHyperlinkColumn : GridViewBoundColumnBase
    {
        /// <summary>
        /// Gets or sets a comma-delimited list of MemberPaths, in the order in 
        /// which they be provided to the format string function.
        /// </summary>
        /// <value>The string of content member names.</value>
        public string NavigateUrlMemberPaths { get; set; }

        /// <summary>
        /// Gets or sets a custom format string that controls how the properties from 
        /// the NavigateUrlMemberPaths are used to construct the URL.
        /// </summary>
        /// <value>The URL format string to use.</value>
        public string NavigateUrlFormatString { get; set; }

        /// <summary>
        /// Gets or sets the name of the frame that is the target of the navigation of this hyperlink.
        /// </summary>
        /// <value>The TargetName of the navigation of this hyperlink.</value>
        public string TargetName { get; set; }

        /// <inheritdoc />
        public override bool CanEdit(object item)
        {
            // DynamicHyperlink columns are not cell editable
            return false;
        }

        /// <inheritdoc />
        public override void CopyPropertiesFrom(GridViewColumn source)
        {
            base.CopyPropertiesFrom(source);
            GridViewDynamicHyperlinkColumn sourceColumn = source as GridViewDynamicHyperlinkColumn;

            if (sourceColumn != null)
            {
                this.NavigateUrlMemberPaths = sourceColumn.NavigateUrlMemberPaths;
                this.NavigateUrlFormatString = sourceColumn.NavigateUrlFormatString;
                this.TargetName = sourceColumn.TargetName;
            }
        }

        /// <inheritdoc />
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            // The base element becomes the hyperlink content, so it must be created before
            // cell.Content is replaced.
            var content = base.CreateCellElement(cell, dataItem);
            var radTextBox = cell.Content as HyperlinkButton;
            // A HyperlinkButton from earlier use of the cell is detached and emptied so that it no
            // longer holds the old content, link or enabled state.
            cell.Content = null;

            if (radTextBox != null)
            {
                radTextBox.Content = null;
                radTextBox.NavigateUri = null;
                radTextBox.TargetName = null;
                radTextBox.ClearValue(UIElement.IsEnabledProperty);
            }

            var hb = new HyperlinkButton();
            cell.Content = hb;

            if (cell.ParentDataControl != null)
            {
                StyleManager.SetTheme(hb, StyleManager.GetTheme(cell.ParentDataControl));
            }

            hb.Content = content;
            hb.TargetName = this.TargetName;

            // Constructs a Uri object only if both the member paths and the format string are specified.
            if (!string.IsNullOrEmpty(this.NavigateUrlMemberPaths) && !string.IsNullOrEmpty(this.NavigateUrlFormatString))
            {
                // Member paths are split on commas and trimmed, so "ID, Name" fills {0} with ID
                // and {1} with Name.
                string[] splittedMemberPath = this.NavigateUrlMemberPaths.Split(',');
                List<object> bindingValues = new List<object>();
                foreach (var identity in splittedMemberPath)
                {
                    if (dataItem != null)
                    {
                        bindingValues.Add(ObjectDataBinder.GetValue(dataItem, identity.Trim()));
                    }
                }

                // A null data item yields no values, so no link is set. A path that is missing
                // still adds whatever GetValue returns, and a format index beyond the number of
                // paths makes string.Format throw.
                if (bindingValues.Count > 0)
                {
                    // RelativeOrAbsolute accepts both kinds of link; a formatted string that is
                    // not a valid URI makes the Uri constructor throw.
                    hb.NavigateUri = new Uri(string.Format(this.NavigateUrlFormatString, bindingValues.ToArray()), UriKind.RelativeOrAbsolute);
                }
            }

            TouchManager.SetIsTouchHitTestVisible(hb, false);

            return hb.RemoveErrorTemplate();
        }
    }
}
