/*
 * Image identifiers for Welmelin nodes, grouped as project nodes, special nodes and file types,
 * followed by a cloud-link entry. Each Last* alias equals its group's final member, as the inline
 * notes require, so adding a member at the end of a group means moving that alias.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public enum WelmelinImageName
    {
        CordovaProjectNode,
        NativeScriptProjectNode,
        LastProjectNode = NativeScriptProjectNode, //last of the project types always

        Plugins,
        PluginsOpened,
        Plugin,
        PluginOpened,
        MultiPlatform,
        MultiPlatformOpened,
        Cordova,
        CordovaOpened,
        LastSpecialNode = CordovaOpened, //last of the special nodes always.

        JavaScriptFile,
        CCodeFile,
        CHeaderFile,
        CppCodeFile,
        ObjectiveCFile,
        JavaFile,
        LessFile,
        LastFileType = LessFile,

        LinkedWithCloud,
    }
}
