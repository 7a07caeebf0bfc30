/*
 * Enumerates two kinds of web view: the built-in one and a custom one.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova
{
    public enum WebViewType
    {
        BuiltIn,
        Custom
    }
}
