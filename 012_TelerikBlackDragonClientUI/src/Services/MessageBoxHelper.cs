using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.UI.Services
{
	using Telerik.BlackDragon.Client.Services;

	/// <summary>
	/// The simulator's message box. Tagged for no Visual Studio version, so the package's version filter leaves it
	/// out and the package's own helper is the one it gets.
	/// </summary>
	[Export(typeof(IMessageBoxHelper))]
	[PartMetadata("VisualStudioTargetVersion", 0)]
	internal sealed class MessageBoxHelper : IMessageBoxHelper
	{
		/// <summary>
		/// The dialog is shown through the imported context so it runs on that context's thread,
		/// typically the UI thread.
		/// </summary>
		[Import]
		internal SynchronizationContext SynchronizationContext
		{
			get;
			set;
		}

		public Task<MessageBoxResult> Show(MessageBoxData messageBoxData)
		{
			return Telerik.BlackDragon.Client.UI.MessageBox.ShowDialog(messageBoxData, this.SynchronizationContext);
		}
	}
}
