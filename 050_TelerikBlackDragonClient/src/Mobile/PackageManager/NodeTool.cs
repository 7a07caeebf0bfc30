/*
 * Four tool kinds: Node, Bower, a Bower blacklist and Npm.
 */
namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
     public enum NodeTool
    {
        Node, Bower, BowerBlacklist, Npm
    }
}
