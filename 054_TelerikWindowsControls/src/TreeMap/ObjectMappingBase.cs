/*
 * Links a TreeMap item property to data through mappings. The value mapping stores a property name
 * and, on every change, turns it into a DependencyProperty that subclasses read as TargetProperty.
 * The color mapping targets Background from its constructor on. It counts as valid only while that
 * name resolved, and it can strip the resolved property's local value from an item.
 */
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents the base class for object mappings.
    /// </summary>
    public abstract class ObjectMappingBase : MappingBase
    {
        internal ObjectMappingBase()
        {
        }

        /// <summary>
        /// Derived mappings decide validity; the color mapping ties it to whether its target name
        /// resolved.
        /// </summary>
        internal abstract bool IsValid { get; }
    }

    /// <summary>
    /// Represents the base class for value mappings.
    /// </summary>
    public abstract class ValueMappingBase : ObjectMappingBase
    {
        /// <summary>
        /// Identifies the <see cref="TargetPropertyName"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetPropertyNameProperty = DependencyProperty.Register("TargetPropertyName", typeof(string), typeof(ValueMappingBase), new PropertyMetadata(OnTargetPropertyNameChanged));

        internal ValueMappingBase()
        {
        }

        private static void OnTargetPropertyNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var mapping = sender as ValueMappingBase;
            var newPropertyName = e.NewValue as string;

            // Resolution runs on each name change, so TargetProperty follows the latest name; a
            // converter result that is not a DependencyProperty leaves it null through the as
            // cast.
            mapping.TargetProperty = new DependencyPropertyConverter().ConvertFrom(newPropertyName) as DependencyProperty;
        }

        /// <summary>
        /// Gets or sets the target property.
        /// </summary>
        [Description("Gets or sets the target property.")]
        public string TargetPropertyName
        {
            get
            {
                return (string)this.GetValue(ValueMappingBase.TargetPropertyNameProperty);
            }
            set
            {
                this.SetValue(TargetPropertyNameProperty, value);
            }
        }

        /// <summary>
        /// Written only by the name-change callback, so it stays null until a name has been
        /// assigned and resolved.
        /// </summary>
        protected DependencyProperty TargetProperty { get; private set; }
    }

    public abstract class ColorMapping : ValueMappingBase
    {
        internal ColorMapping()
        {
            // Going through SetValue fires the change callback, so Background is already resolved
            // into TargetProperty when construction finishes.
            this.TargetPropertyName = "Background";
        }

        internal override bool IsValid
        {
            get { return this.TargetProperty != null; }
        }

        internal override void Clear(RadTreeMapItem item)
        {
            // A null item or an unresolved target makes clearing a no-op.
            if (item == null || this.TargetProperty == null)
            {
                return;
            }

            // Removes only the item's local value, letting styled or inherited values for that
            // property apply again.
            item.ClearValue(this.TargetProperty);
        }
    }
}
