using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Describes a lookup property in the <see cref="RadPropertyGrid"/>. A lookup property can have <see cref="ItemsSource"/> and <see cref="DisplayMemberPath"/> properties.
    /// </summary>
    public class LookupPropertyDefinition : PropertyDefinition
    {
        /// <summary>
        /// Identifies <see cref="LookupPropertyDefinition.ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(LookupPropertyDefinition), new PropertyMetadata(null));

        /// <summary>
        /// Identifies <see cref="LookupPropertyDefinition.SelectedValuePath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register(
            "SelectedValuePath", typeof(String), typeof(LookupPropertyDefinition), new PropertyMetadata());

        /// <summary>
        /// Identifies <see cref="LookupPropertyDefinition.DisplayMemberPath"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register(
            "DisplayMemberPath", typeof(String), typeof(LookupPropertyDefinition), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the collection that is used to generate the content of the editor for the current PropertyDefinitions.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SelectedValuePath used for the editors.
        /// </summary>
        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { this.SetValue(SelectedValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DisplayMemberPath used when editor is created.
        /// </summary>
        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { this.SetValue(DisplayMemberPathProperty, value); }
        }
    }
}
