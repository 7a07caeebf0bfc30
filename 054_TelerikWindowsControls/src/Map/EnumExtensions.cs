namespace Telerik.Windows.Controls.Map
{
    using System;

    /// <summary>
    /// Turns a value of one enum into the member of the same name of another (the map's own
    /// enums and the service enums share their names).
    /// </summary>
    internal static class EnumExtensions
    {
        public static T ConvertTo<T>(this Enum value)
        {
            return (T)Enum.Parse(typeof(T), value.ToString());
        }
    }
}
