/*
 * Finds the DisplayAttribute on an enum member through reflection and returns its Name, ShortName
 * or Description. When the attribute or the requested text is missing, it returns the value's
 * ToString instead.
 */
namespace Telerik.BlackDragon
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Reflection;

    /// <summary>
    /// The texts an enum value's Display attribute gives; a value without one gives its own name.
    /// </summary>
    public static class EnumExtensions
    {
        public static string GetDisplayName(this Enum value)
        {
            var display = GetDisplayAttribute(value);
            return display != null && display.Name != null ? display.Name : value.ToString();
        }

        public static string GetDisplayShortName(this Enum value)
        {
            var display = GetDisplayAttribute(value);
            return display != null && display.ShortName != null ? display.ShortName : value.ToString();
        }

        public static string GetDisplayDescription(this Enum value)
        {
            var display = GetDisplayAttribute(value);
            return display != null && display.Description != null ? display.Description : value.ToString();
        }

        private static DisplayAttribute GetDisplayAttribute(Enum value)
        {
            // The field is looked up by the value's name. A value with no member of its own, such
            // as a combined flags value "A, B" or an undefined number like 5, finds no field, so
            // every helper falls back to ToString.
            var field = value.GetType().GetField(value.ToString());
            return field != null ? field.GetCustomAttribute<DisplayAttribute>(false) : null;
        }
    }
}
