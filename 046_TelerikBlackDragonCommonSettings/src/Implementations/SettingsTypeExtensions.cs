namespace Telerik.BlackDragon.Common.Settings.Implementations
{
    using System;

    public static class SettingsTypeExtensions
    {
        /// <summary>
        /// A new instance made by the type's parameterless constructor, which sets the defaults.
        /// </summary>
        public static object CreateDefaultSettingsObject(this Type type)
        {
            return Activator.CreateInstance(type);
        }
    }
}
