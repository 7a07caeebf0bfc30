using System;
using System.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    /// <summary>
    /// Represents a control used to present a <see cref="SimpleFilterViewModel"/> or a <see cref="CompositeFilterViewModel"/>
    /// </summary>
    public class DataFilterPresenter : HeaderedItemsControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFilterPresenter"/> class.
        /// </summary>
        public DataFilterPresenter()
            :base()
        {
        }

        static DataFilterPresenter()
        {
            // Ties the default WPF style lookup to this type instead of the HeaderedItemsControl
            // base.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataFilterPresenter), new FrameworkPropertyMetadata(typeof(DataFilterPresenter)));
        }

        ///<exclude/>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(DataFilterPresenter)); // Required to retrieve DefaultStyleKey value.
        }

        /// <summary>
        /// Each child item is wrapped in another presenter, so nested composite filters are shown
        /// as a recursive tree.
        /// </summary>
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new DataFilterPresenter();
        }
    }
}
