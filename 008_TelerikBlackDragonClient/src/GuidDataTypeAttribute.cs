using System;
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Validates a GUID value.
    /// </summary>
    /// <remarks>
    /// Usage example: [GuidDataType].
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = false)]
    public class GuidDataTypeAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GuidDataTypeAttribute"/> class.
        /// </summary>
        public GuidDataTypeAttribute()
            : base(typeof(Guid).FullName)
        {
        }

        /// <summary>
        /// Validates the given value.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>Whether the value is valid or not.</returns>
        public override bool IsValid(object value)
        {
            // Null is reported as invalid here rather than left to a separate Required check.
            if (value == null)
            {
                return false;
            }

            Guid result;
            // Any value is validated through its ToString, so a Guid instance and any string
            // TryParse accepts, in any of its formats, both pass.
            return Guid.TryParse(value.ToString(), out result);
        }
    }
}
