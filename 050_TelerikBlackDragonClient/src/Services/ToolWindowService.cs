/*
 * Exposes the MEF-imported tool window container as IToolWindowService. ShowToolWindow finds the
 * pane by type and id and then shows its frame.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.BlackDragon.Client.Services
{
	[Export(typeof(IToolWindowService))]
	internal class ToolWindowService : IToolWindowService
	{
		[Import]
		public IToolWindowContainer WindowContainer { get; set; }

		public TToolWindow FindToolWindow<TToolWindow>(int id)
			where TToolWindow : ToolWindowPane
		{
			return WindowContainer.FindToolWindow<TToolWindow>(id);
		}

		public TToolWindow ShowToolWindow<TToolWindow>(int id)
			where TToolWindow : ToolWindowPane
		{
			TToolWindow window = this.FindToolWindow<TToolWindow>(id);
			IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
			// ThrowOnFailure turns a failing HRESULT from Show into an exception, so a window is
			// returned only after its frame was shown.
			int hr = windowFrame.Show();
			ErrorHandler.ThrowOnFailure(hr);

			return window;
		}
	}
}
