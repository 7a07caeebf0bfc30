namespace Telerik.Windows.Controls.Data.DataFilter
{
    using System;
    using System.Windows.Automation;

    /// <summary>
    /// Wrapper for an ItemPropertyDefinition.
    /// </summary>
    public class ItemPropertyDefinitionViewModel
    {
        private ItemPropertyDefinition itemPropertyDefinition;

        /// <summary>
        /// Gets the ItemPropertyDefinition that is wrapped by the current ViewModel.
        /// </summary>
        /// <value>The wrapped ItemPropertyDefinition.</value>
        public ItemPropertyDefinition ItemPropertyDefinition
        {
            get
            {
                return this.itemPropertyDefinition;
            }
        }

        /// <summary>
        /// Gets the effective DisplayName of the underlying ItemPropertyDefinition - i.e. the one that will be displayed within the UI.
        /// </summary>
        /// <value>The effective DisplayName of the underlying ItemPropertyDefinition.</value>
        public string DisplayName
        {
            get
            {
                return this.ItemPropertyDefinition.EffectiveDisplayName;
            }
        }

        /// <summary>
        /// Gets the PropertyName of the underlying ItemPropertyDefinition.
        /// </summary>
        /// <value>The PropertyName of the underlying ItemPropertyDefinition.</value>
        public string PropertyName
        {
            get
            {
                return this.ItemPropertyDefinition.PropertyName;
            }
        }

        /// <summary>
        /// Gets the PropertyType of the underlying ItemPropertyDefinition.
        /// </summary>
        /// <value>The PropertyType of the underlying ItemPropertyDefinition.</value>
        public Type PropertyType
        {
            get
            {
                return this.ItemPropertyDefinition.PropertyType;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemPropertyDefinitionViewModel"/> class.
        /// </summary>
        /// <param name="itemPropertyDefinition">The ItemPropertyDefinition that is to be wrapped by the current ViewModel.</param>
        public ItemPropertyDefinitionViewModel(ItemPropertyDefinition itemPropertyDefinition)
        {
            if (itemPropertyDefinition == null)
            {
                throw new ArgumentNullException("itemPropertyDefinition");
            }

            this.itemPropertyDefinition = itemPropertyDefinition;
        }

        /// <summary>
        /// Determines whether the specified <see cref="ItemPropertyDefinitionViewModel"/> is equal to the current ItemPropertyDefinitionViewModel.
        /// </summary>
        /// <param name="other">The ItemPropertyDefinitionViewModel to compare with current ItemPropertyDefinitionViewModel.</param>
        /// <returns>A Boolean value indicating whether the specified <see cref="ItemPropertyDefinitionViewModel"/> is equal to the current ItemPropertyDefinitionViewModel.</returns>
        public virtual bool Equals(ItemPropertyDefinitionViewModel other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equality delegates to the wrapped definition, a DependencyObject that compares by
            // reference, so two wrappers are equal only around the same instance.
            return Equals(other.ItemPropertyDefinition, this.ItemPropertyDefinition);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="ItemPropertyDefinitionViewModel"/>.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="System.Object"/>.</param>
        /// <returns>A Boolean value indicating whether the specified <see cref="System.Object"/> is equal to the current <see cref="ItemPropertyDefinitionViewModel"/>.</returns>
        public override bool Equals(object obj)
        {
            var other = obj as ItemPropertyDefinitionViewModel;
            if (other == null)
            {
                return false;
            }

            return this.Equals(other);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>The hash code for the current ItemPropertyDefinition wrapped by the current ViewModel.</returns>
        public override int GetHashCode()
        {
            // Consistent with Equals: two wrappers of the same definition hash alike and collapse
            // to one entry in a set or dictionary.
            return this.ItemPropertyDefinition.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Returns the effective display name so selectors without a template show it.
            return this.DisplayName;
        }
    }
}
