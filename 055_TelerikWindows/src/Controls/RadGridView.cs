using System;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Automation.Peers;
using System.Windows.Automation.Peers;

namespace Telerik.Windows.Controls
{
    ///<summary>
    /// A grid representing a bi-dimensional area with a multiple columns.
    ///</summary>
    [Themable]
    [TemplatePart(Name = "PART_MasterGridContainer", Type = typeof(Border))]
    [TelerikToolboxCategory("Data")]
    public class RadGridView : GridViewDataControl, IThemable
    {
        /// <summary>
        /// A deafult constructor.
        /// </summary>
        static RadGridView()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadGridView), new FrameworkPropertyMetadata(typeof(RadGridView)));
        }

        /// <summary>
        /// A deafult constructor.
        /// </summary>
        public RadGridView()
        {
            TelerikLicense.Verify(this);
        }

        /// <summary>
        /// Marks this grid as the top of a hierarchy, unlike the child grids nested inside it.
        /// </summary>
        internal override bool IsRootDataControl()
        {
            return true;
        }

        /// <summary>
        /// A DataSet source is turned into a nested hierarchy of its tables. Any other source goes
        /// through the base handling.
        /// </summary>
        internal override void ChangeItemsSource()
        {
            if (ItemsSource is System.Data.DataSet)
            {
                this.BuildHierarchyFromDataSet();
            }
            else
            {
                base.ChangeItemsSource();
            }
        }

        protected internal override TableDefinition CreateTableDefinition()
        {
            return new GridViewTableDefinition(this);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadGridViewAutomationPeer(this);
        }

        /// <summary>
        /// Resets the Theme property to its default value. This will cause the theme used by RadControl to be resolved through the application or theme cascade.
        /// </summary>
        public void ResetTheme()
        {
            this.SetDefaultStyleKey();
        }

        private void SetDefaultStyleKey()
        {
            StyleManager.SetDefaultStyleKey(this, typeof(RadGridView));
        }

        /// <summary>
        /// The default style key is set again after initialization, so the theme is resolved for
        /// this type even when a derived style replaced it earlier.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadGridView));
        }
    }
}
