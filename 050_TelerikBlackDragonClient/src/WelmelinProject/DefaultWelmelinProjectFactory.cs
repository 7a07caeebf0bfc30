/*
 * Concrete factory over the shared project-factory logic. Its node hook always throws
 * InvalidOperationException, so any path that reaches CreateWelmelinProjectNode through this class
 * fails.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject
{
	using System;
	using System.Runtime.InteropServices;

	[Guid("A81B4A23-AF18-4B01-8944-84D6FB3D4B47")]
	public class DefaultWelmelinProjectFactory : WelmelinProjectFactory
	{
		public DefaultWelmelinProjectFactory(SelnoRex package)
			: base(package)
		{
		}

		protected override WelmelinProjectNode CreateWelmelinProjectNode()
		{
			throw new InvalidOperationException(@"This project factory must never create a project node.");
		}
	}
}
