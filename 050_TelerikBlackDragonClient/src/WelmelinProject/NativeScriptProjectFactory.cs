/*
 * Factory for NativeScript projects. Its CreateWelmelinProjectNode override builds a
 * NativeScriptProjectNode from the factory's package and service provider.
 */
using System;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
	/// <summary>
	/// The fixed GUID gives this factory type a stable COM identity.
	/// </summary>
	[System.Runtime.InteropServices.Guid("f0a65104-d4f4-4012-b799-f612d75820f6")]
	public class NativeScriptProjectFactory : WelmelinProjectFactory
	{
		public NativeScriptProjectFactory(SelnoRex package)
			: base(package)
		{
		}

        [System.ComponentModel.Composition.Import]
        public IWelmelinProjectRegistry ProjectRegistry
        {
            get;
            set;
        }

		protected override WelmelinProjectNode CreateWelmelinProjectNode()
		{
			return new NativeScriptProjectNode(this.Package, this.ServiceProvider);
		}
	}

}
