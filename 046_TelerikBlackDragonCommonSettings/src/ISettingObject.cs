namespace Telerik.BlackDragon.Common.Settings
{
    /// <summary>
    /// Marks a class whose instances are stored as settings; such classes are exported with SettingExportAttribute.
    /// </summary>
    public interface ISettingObject
    {
    }
}
