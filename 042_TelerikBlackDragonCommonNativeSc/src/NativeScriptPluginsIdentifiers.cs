/*
 * Holds a constant package identifier for the NativeScript live-patch plugin.
 */
namespace Telerik.BlackDragon.Common.NativeScript
{
	public static class NativeScriptPluginsIdentifiers
	{
		public const string LivePatchPlugin = "nativescript-plugin-livepatch";
	}
}
