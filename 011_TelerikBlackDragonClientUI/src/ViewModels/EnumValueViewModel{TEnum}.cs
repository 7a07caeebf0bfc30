namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    /// <summary>
    /// A helper class for displaying enum values.
    /// </summary>
    public class EnumValueViewModel<TEnum> : EnumValueViewModel
        where TEnum : struct
    {
        private readonly TEnum value;

        /// <summary>
        /// Gets the enum value.
        /// </summary>
        public TEnum Value
        {
            get
            {
                return this.value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumValueViewModel{TEnum}" /> class.
        /// </summary>
        /// <param name="name">The name of the enum member.</param>
        /// <param name="shortName">The short name of the enum member.</param>
        /// <param name="displayName">The display name of the enum member.</param>
        /// <param name="description">The description of the enum member.</param>
        /// <param name="value">The value corresponding to the enum member.</param>
        public EnumValueViewModel(string name, string shortName, string displayName, string description, TEnum value)
            : base(name, shortName, displayName, description)
        {
            // Kept as the typed value so bindings can convert the selection back to the enum.
            this.value = value;
        }
    }
}
