namespace Telerik.BlackDragon.Client.WelmelinProject
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Factory of the Cordova (hybrid) project type; its GUID is the project type id that the
	/// Cordova-only parts name in their ProjectType attributes.
	/// </summary>
	[Guid("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
	public class CordovaProjectFactory : WelmelinProjectFactory
	{
		public CordovaProjectFactory(SelnoRex package)
			: base(package)
		{
		}

		protected override WelmelinProjectNode CreateWelmelinProjectNode()
		{
			return new CordovaProjectNode(this.Package, this.ServiceProvider);
		}
	}
}
