using System;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.About
{
	using Dialog = Telerik.BlackDragon.Client.UI.Dialog;

	public partial class AboutDialog : Dialog
	{
		public AboutDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The view model is disposed with the dialog so it stops listening to the update service.
		/// </summary>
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
