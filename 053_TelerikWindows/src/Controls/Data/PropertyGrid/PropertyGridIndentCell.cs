using System;
using Telerik.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a visual element that is used to indent the <see cref="PropertyDefinition"/> for which it is used. Indenting a property means
    /// that all properties for which <see cref="PropertyDefinition.NestedProperties"/> were assigned will be displayed as indented.
    /// </summary>
    public class PropertyGridIndentCell : ContentControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridIndentCell" /> class.
        /// </summary>
        public PropertyGridIndentCell()
        {
            // Indent cells only add spacing, so they are left out of keyboard tab navigation.
            this.IsTabStop = false;
        }

        /// <summary>
        /// Initializes the <see cref="PropertyGridIndentCell" /> class.
        /// </summary>
        static PropertyGridIndentCell()
        {
            // Makes the themed style for this type the default, instead of the ContentControl
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGridIndentCell), new FrameworkPropertyMetadata(typeof(PropertyGridIndentCell)));
        }

        /// <summary>
        /// Raises the <see cref="FrameworkElement.Initialized" /> event. This method is invoked whenever <see cref="FrameworkElement.IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="RoutedEventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Sets the StyleManager key after base initialization, so the theme-specific style for
            // this cell is chosen.
            StyleManager.SetDefaultStyleKey(this, typeof(PropertyGridIndentCell));
        }
    }
}
