namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines the comparer that implements <see cref="IEqualityComparer{T}"/> for <see cref="ISolutionModel"/>.
    /// </summary>
    /// <seealso cref="System.Collections.Generic.EqualityComparer{Telerik.BlackDragon.Client.Services.ISolutionModel}" />
    public sealed class SolutionEqualityComparer : EqualityComparer<ISolutionModel>
    {
        /// <summary>
        /// Lazy creates the single instance on first use in a thread-safe way; the private
        /// constructor keeps it the only one.
        /// </summary>
        private static readonly Lazy<SolutionEqualityComparer> defaultValue = new Lazy<SolutionEqualityComparer>(() => new SolutionEqualityComparer());

        private SolutionEqualityComparer()
        {
        }

        /// <summary>
        /// Returns the instance of this comparer.
        /// </summary>
        public static SolutionEqualityComparer Default
        {
            get { return defaultValue.Value; }
        }

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object of type <see cref="ISolutionModel"/> to compare.</param>
        /// <param name="y">The second object of type <see cref="ISolutionModel"/> to compare.</param>
        /// <returns>
        ///   <c>true</c> if the specified objects are equal; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(ISolutionModel x, ISolutionModel y)
        {
            // Solutions are equal by exact, case-sensitive name; a solution whose Name is null
            // throws here rather than comparing.
            return (x == null && y == null) || (x != null && y != null && x.Name.Equals(y.Name, StringComparison.Ordinal));
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <param name="obj">The object for which a hash code is to be returned.</param>
        /// <returns>
        /// A hash code for the object of type <see cref="ISolutionModel"/> or zero.
        /// </returns>
        public override int GetHashCode(ISolutionModel obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // Uses the string hash, consistent with the ordinal Equals above; a null Name throws.
            return obj.Name.GetHashCode();
        }
    }
}
