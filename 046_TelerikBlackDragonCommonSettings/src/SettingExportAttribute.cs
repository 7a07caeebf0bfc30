namespace Telerik.BlackDragon.Common.Settings
{
    using System;
    using System.ComponentModel.Composition;

    /// <summary>
    /// Exports a setting class as ISettingObject, with the scope that decides which settings file stores it; the scope
    /// defaults to User.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SettingExportAttribute : ExportAttribute, ISettingMetadata
    {
        public SettingExportAttribute()
            : this(SettingScope.User)
        {
        }

        public SettingExportAttribute(SettingScope scope)
            : base(typeof(ISettingObject))
        {
            this.Scope = scope;
        }

        public SettingScope Scope { get; private set; }
    }
}
