/*
 * Enumerates two project frameworks; Cordova is this enum's default value.
 */
namespace Telerik.BlackDragon.Client.Project
{
    public enum ProjectFramework
    {
        Cordova,

        NativeScript
    }
}
