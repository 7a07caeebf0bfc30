/*
 * A user-only setting, saved by data contract, for whether TypeScript should compile. The field
 * starts as true.
 */
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.TypeScript.Settings
{
	[DataContract(Namespace = "")]
	[SettingExport(SettingScope.UserOnly)]
	public class TypeScriptSettings : ISettingObject
	{
		[DataMember(Name = "ShouldCompileTypeScript", EmitDefaultValue = false)]
		private bool? shouldCompileTypeScript = true;

		public bool ShouldCompileTypeScript
		{
			// DataContract deserialization skips field initializers, so an absent value leaves
			// null, which reads as false.
			get { return shouldCompileTypeScript ?? false; }
			set { this.shouldCompileTypeScript = value; }
		}
	}
}
