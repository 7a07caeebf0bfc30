namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;
    using Common.Helpers;

    /// <summary>
    /// A helper class for displaying enum values.
    /// </summary>
    public abstract class EnumValueViewModel : NotificationObject
    {
        private readonly string name;
        private readonly string shortName;
        private readonly string displayName;
        private readonly string description;

        /// <summary>
        /// Gets the name of the enum member.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Gets the short name of the enum member.
        /// </summary>
        public string ShortName
        {
            get
            {
                return this.shortName;
            }
        }

        /// <summary>
        /// Gets the display name of the enum member.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }

        /// <summary>
        /// Gets the description of the enum member.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumValueViewModel" /> class.
        /// </summary>
        /// <param name="name">The name of the enum member.</param>
        /// <param name="shortName">The short name of the enum member.</param>
        /// <param name="displayName">The display name of the enum member.</param>
        /// <param name="description">The description of the enum member.</param>
        protected EnumValueViewModel(string name, string shortName, string displayName, string description)
        {
            this.name = name;
            this.shortName = shortName;
            this.displayName = displayName;
            this.description = description;
        }

        /// <summary>
        /// Converts the values of an enum type to value view models.
        /// </summary>
        /// <typeparam name="TEnum">The enum type.</typeparam>
        /// <returns>The enum values view models.</returns>
        public static IEnumerable<EnumValueViewModel<TEnum>> FromType<TEnum>()
            where TEnum : struct
        {
            // The array created below means repeated enumeration returns the same view model
            // instances.
            var enumValues = EnumHelper.GetValues<TEnum>();

            return enumValues.Select(FromValue).ToArray();
        }

        /// <summary>
        /// Converts a value of an enum type to a value view model.
        /// </summary>
        /// <typeparam name="TEnum">The enum type.</typeparam>
        /// <param name="value">The enum value</param>
        /// <returns>The enum value view model.</returns>
        public static EnumValueViewModel<TEnum> FromValue<TEnum>(TEnum value)
            where TEnum : struct
        {
            var type = typeof(TEnum);
            var name = type.GetEnumName(value);
            // Looked up by name to read the member's attributes; throws if value is not a defined
            // member, since the name is then null.
            var enumField = type.GetField(name);

            var attributes = enumField.GetCustomAttributes(false);

            var displayName = name;
            var shortName = name;
            // With no attributes the name serves as display and short name, for example Foo gives
            // "Foo", "Foo" and an empty description.
            var description = string.Empty;

            foreach (var descriptionAttribute in attributes.OfType<DescriptionAttribute>())
            {
                if (!string.IsNullOrEmpty(descriptionAttribute.Description))
                {
                    displayName = descriptionAttribute.Description;
                    description = descriptionAttribute.Description;
                }
            }

            // Display attributes are applied after Description attributes, so they win. The order
            // inside is the precedence: Name over ShortName over Description for the display name.
            foreach (var displayAttribute in attributes.OfType<DisplayAttribute>())
            {
                if (!string.IsNullOrEmpty(displayAttribute.Description))
                {
                    // The Get methods may return localized text from a resource type, while the
                    // raw properties only test for presence.
                    displayName = displayAttribute.GetDescription();
                    description = displayAttribute.GetDescription();
                }

                if (!string.IsNullOrEmpty(displayAttribute.ShortName))
                {
                    shortName = displayAttribute.GetShortName();
                    displayName = displayAttribute.GetShortName();
                }

                if (!string.IsNullOrEmpty(displayAttribute.Name))
                {
                    displayName = displayAttribute.GetName();
                }
            }

            return new EnumValueViewModel<TEnum>(name, shortName, displayName, description, value);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
