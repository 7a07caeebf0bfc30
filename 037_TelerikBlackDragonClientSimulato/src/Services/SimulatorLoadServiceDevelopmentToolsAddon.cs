/*
 * Manages the developer tools window attached to the simulator view, and inspect-element requests.
 * isDebugging records whether the tools should be shown; the Core methods open or close them only
 * when the simulator view exists and is initialized, and the main part's OnInitialized reopens
 * them for a new view. When the tools view appears, an InspectElementBridge is registered in it,
 * the pending inspect flag is handed to that bridge, and a helper script is injected on each of
 * the tools' load starts.
 */
using System;
using System.IO;
using System.Windows;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
	public partial class SimulatorLoadService : ISimulatorLoadService
	{
		private bool isDebugging;
		private bool shouldInspectElement;
		private InspectElementBridge inspectElementBridge;
		private IWebBrowser devToolsWebView;

		public event EventHandler DevToolsLoaded;

		public event EventHandler DevToolsUnloaded;

		internal Point InspectElementPosition { get; set; }

		public IWebBrowser DevTools
		{
			get { return devToolsWebView; }
		}

		public void InspectElement(Point position)
		{
			// The position is stored in both branches; when the tools are not ready, the flag
			// defers the inspection to the bridge created in OnDevToolsShown.
			InspectElementPosition = position;

			if (isDebugging && devToolsWebView != null && devToolsWebView.IsInitialized)
			{
				InspectElementCore();
			}
			else
			{
				shouldInspectElement = true;
				LoadDevelopmentTools();
			}
		}

		public void LoadDevelopmentTools()
		{
			isDebugging = true;
			if (!shouldWaitSynchronization)
			{
				LoadDevelopmentToolsCore();
			}
		}

		public void UnloadDevelopmentTools()
		{
			isDebugging = false;
			if (!shouldWaitSynchronization)
			{
				UnloadDevelopmentToolsCore();
			}
		}

		void UnloadDevelopmentToolsCore()
		{
			// devToolsWebView is null until OnDevToolsShown has run, so it is only released when set.
			if (simulatorWebView != null && simulatorWebView.IsInitialized)
			{
				simulatorWebView.DevToolsShown -= OnDevToolsShown;
				simulatorWebView.CloseDevTools();
				if (devToolsWebView != null)
				{
					devToolsWebView.LoadStarted -= DevToolsLoadStarted;
					devToolsWebView.Dispose();
					devToolsWebView = null;
				}

				RaiseDevToolsUnloaded();
			}
		}

		void LoadDevelopmentToolsCore()
		{
			if (simulatorWebView != null && simulatorWebView.IsInitialized)
			{
				// Removing before adding keeps exactly one subscription when the tools are opened
				// repeatedly.
				simulatorWebView.DevToolsShown -= OnDevToolsShown;
				simulatorWebView.DevToolsShown += OnDevToolsShown;
				simulatorWebView.ShowDevTools();
			}
		}

		void OnDevToolsShown(object sender, EventArgs<IWebBrowser> view)
		{
			inspectElementBridge = new InspectElementBridge(this, shouldInspectElement);
			devToolsWebView = view.Value;
			devToolsWebView.LoadStarted += DevToolsLoadStarted;
			devToolsWebView.RegisterJsObject("InspectElementBridge", inspectElementBridge);
			RaiseDevToolsLoaded();

			// Cleared after the bridge has taken the flag, so later openings do not inspect unless
			// asked.
			shouldInspectElement = false;
		}

		void DevToolsLoadStarted(object sender, LoadEventArgs e)
		{
			var fileName = Path.Combine(WebBrowserResourcesHelper.DeploymentContentDirectory, "devtools-utils.js");
			// The file is read at every load start and run on DOMContentLoaded; the doubled braces
			// in the format string produce literal braces.
			var script = File.ReadAllText(fileName);
			devToolsWebView.ExecuteScript(string.Format("document.addEventListener('DOMContentLoaded', function() {{ {0} }}); ", script));
		}

		void InspectElementCore()
		{
			inspectElementBridge.InspectElement();
		}

		private void RaiseDevToolsLoaded()
		{
			EventHandler handler = DevToolsLoaded;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void RaiseDevToolsUnloaded()
		{
			EventHandler handler = DevToolsUnloaded;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
