/*
 * The About window, created fresh for each request. Its imported view model becomes the
 * DataContext. On close, a disposable DataContext is disposed, which makes AboutViewModel stop
 * listening for update-check results.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.About
{
	using Dialog = Telerik.BlackDragon.Client.UI.Dialog;

	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class AboutDialog : Dialog
	{
		public AboutDialog()
		{
			this.InitializeComponent();
		}

		[Import]
		public AboutViewModel ViewModel
		{
			get { return this.DataContext as AboutViewModel; }
			set { this.DataContext = value; }
		}

		public override void OnClosed(EventArgs<bool?> args)
		{
			base.OnClosed(args);

			var disposableViewModel = this.DataContext as IDisposable;
			if (disposableViewModel != null)
			{
				disposableViewModel.Dispose();
			}
		}
	}
}
