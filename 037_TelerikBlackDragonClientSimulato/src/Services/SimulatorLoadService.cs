/*
 * Creates, wires and tears down the browser view that hosts the simulator for a chosen device
 * definition. LoadSimulator builds the view from the configured index URL, subscribes to its load,
 * resource, console, credential and JavaScript dialog events, and exposes the Cordova execution
 * processor to page script. UnloadSimulator detaches handlers, disposes the view and resets
 * notifications. Resource traffic is delegated to the request resource service and console output
 * goes to the log sender. JavaScript dialogs are shown through the notification service, and their
 * results are written back asynchronously. The developer tools half of this partial class shares
 * the view and the isDebugging and shouldWaitSynchronization flags.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Client.Simulator.Properties;
using Telerik.BlackDragon.Client.Simulator.Sensors;
using Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Helpers;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
	/// <summary>
	/// Service used for loading and unloading the simulator.
	/// </summary>
	[Export(typeof(ISimulatorLoadService))]
	public partial class SimulatorLoadService : ISimulatorLoadService, IPartImportsSatisfiedNotification
	{
		private ISimulatorDeviceDefinition deviceInfo;
		private IWebBrowser simulatorWebView;
		private string targetConfiguration;
		/// <summary>
		/// LoadSimulator resets this to false; while it is true, LoadDevelopmentTools and
		/// UnloadDevelopmentTools only record isDebugging and do not open or close the tools.
		/// </summary>
		private bool shouldWaitSynchronization;
		private const string DialogTitle = "AppBuilder Simulator";
		/// <summary>
		/// A prompt whose default value starts with one of these prefixes is treated as a bridge
		/// message rather than a user dialog, and OnJsPrompt suppresses it.
		/// </summary>
		private readonly IEnumerable<string> gapBridgeMessagePrefixes = new[] { "gap:", "gap_" };

		public event EventHandler SimulatorLoaded;
		public event EventHandler SimulatorUnloaded;
		public event EventHandler SimulatorRefreshed;

		/// <summary>
		/// Gets or sets the web browser factory.
		/// </summary>
		[Import]
		public IWebBrowserFactory WebBrowserFactory { get; set; }

		/// <summary>
		/// Gets or sets the simulator data service.
		/// </summary>
		[Import]
		public ISimulatorDataService SimulatorDataService { get; set; }

		/// <summary>
		/// Gets or sets the simulator configuration.
		/// </summary>
		[Import]
		public SimulatorConfiguration Configuration { get; set; }

		[Import]
		public SimulatorLogSender LogSender { get; set; }

		/// <summary>
		/// Gets or sets the synchronization context used to switch threads if neccessary.
		/// </summary>
		[Import]
		public SynchronizationContext SynchronizationContext { get; set; }

		/// <summary>
		/// Gets or sets the cordova execution processor.
		/// </summary>
		[Import]
		public CordovaExecutionProcessor CordovaExecutionProcessor { get; set; }

		/// <summary>
		/// Gets or sets the notification service.
		/// </summary>
		/// <value>The notification service.</value>
		[Import]
		public INotificationService NotificationService { get; set; }

		/// <summary>
		/// Gets or sets the request resource service.
		/// </summary>
		[Import]
		public IRequestResourceService RequestResourceService { get; set; }

		/// <summary>
		/// Gets or sets the credential store service.
		/// </summary>
		[Import]
		public ICredentialStoreService CredentialStoreService { get; set; }

		public IWebBrowser Simulator
		{
			get { return simulatorWebView; }
		}

		/// <summary>
		/// Null until LoadSimulator is first called; the request resource service reads the user
		/// agent from it.
		/// </summary>
		public ISimulatorDeviceDefinition DeviceDefinition
		{
			get { return deviceInfo; }
		}

		/// <summary>
		/// Set by ApplyConfiguration; null until then.
		/// </summary>
		public string TargetConfiguration
		{
			get
			{
				return targetConfiguration;
			}
		}

		/// <summary>
		/// The device is replaced and a new view is created, but an existing view is not disposed
		/// here; UnloadSimulator does that.
		/// </summary>
		public void LoadSimulator(ISimulatorDeviceDefinition deviceInfo)
		{
			this.deviceInfo = deviceInfo;
			shouldWaitSynchronization = false;
			LoadSimulatorCore();
		}

		public void UnloadSimulator()
		{
			// A second call finds the view null and returns without raising SimulatorUnloaded
			// again.
			if (simulatorWebView == null)
			{
				return;
			}

			// The tools are closed while the simulator view is still initialized, because
			// UnloadDevelopmentToolsCore does nothing once the view is gone; isDebugging stays set
			// for the next view.
			if (isDebugging)
			{
				UnloadDevelopmentToolsCore();
			}

			simulatorWebView.RequestResource -= OnRequestResource;
			simulatorWebView.BeforeResourceLoading -= OnBeforeResourceLoading;
			simulatorWebView.LoadCompleted -= OnSimulatorLoadCompleted;
			simulatorWebView.RequestAuthCredentials -= OnRequestAuthCredentials;
			simulatorWebView.ConsoleMessage -= OnConsoleMessage;
			simulatorWebView.Initialized -= OnInitialized;
			simulatorWebView.JSAlert -= OnJsAlert;
			simulatorWebView.JSConfirm -= OnJsConfirm;
			simulatorWebView.JSPrompt -= OnJsPrompt;
			simulatorWebView.Dispose();
			simulatorWebView = null;
			NotificationService.Reset();

			this.RaiseSimulatorUnloaded();
		}

		public void RefreshSimulator()
		{
			// Before the view has initialized, neither the reload nor SimulatorRefreshed happens.
			if (simulatorWebView != null && simulatorWebView.IsInitialized)
			{
				simulatorWebView.Reload();
				NotificationService.Reset();
				RaiseSimulatorRefreshed();
			}
		}

		/// <summary>
		/// The value is stored even when the refresh is skipped because no view is initialized.
		/// </summary>
		public void ApplyConfiguration(string targetConfiguration)
		{
			this.targetConfiguration = targetConfiguration;

			this.RefreshSimulator();
		}

		/// <summary>
		/// MEF calls this once imports are set, so the data service is available here; the
		/// subscription is made once and kept across loads and unloads.
		/// </summary>
		public void OnImportsSatisfied()
		{
			this.SimulatorDataService.SimulatorDataChanged += OnSimulatorDataChanged;
		}

		void LoadSimulatorCore()
		{
			var uri = Configuration.GetIndexFileUrl();

			simulatorWebView = this.WebBrowserFactory.Create(uri);
			simulatorWebView.RequestResource += OnRequestResource;
			simulatorWebView.BeforeResourceLoading += OnBeforeResourceLoading;
			simulatorWebView.LoadCompleted += OnSimulatorLoadCompleted;
			simulatorWebView.LoadStarted += OnLoadStarted;
			simulatorWebView.Initialized += OnInitialized;
			simulatorWebView.ConsoleMessage += OnConsoleMessage;
			simulatorWebView.RequestAuthCredentials += OnRequestAuthCredentials;
			simulatorWebView.JSAlert += OnJsAlert;
			simulatorWebView.JSConfirm += OnJsConfirm;
			simulatorWebView.JSPrompt += OnJsPrompt;

			// Page script reaches the Cordova execution processor under this global name.
			simulatorWebView.RegisterJsObject("ICE_CordovaExecutionProcessor", CordovaExecutionProcessor);

			// Raised right after wiring, before the page has loaded or the view has initialized.
			RaiseSimulatorLoaded();
		}

		private void OnInitialized(object sender, EventArgs e)
		{
			// The setup script runs on initialization and again whenever a main-frame load starts
			// (OnLoadStarted).
			simulatorWebView.ExecuteScript(Telerik.BlackDragon.Client.Properties.Resources.SimulatorSetupJavaScript);

			// A debugging request made while no view could host the tools, or kept from an earlier
			// view, opens the tools as soon as this view is ready.
			if (isDebugging)
			{
				LoadDevelopmentToolsCore();
			}

			simulatorWebView.EnableTouchCursor();
		}


		void OnJsAlert(object sender, JSDialogEventArgs e)
		{
			// The alert is marked handled at once, and the dialog task is attached to the event
			// args.
			e.Handled = true;
			var task = NotificationService.ShowDialog(DialogTitle, e.Message, Resources.OKButtonLabel);
			e.AddAwaitTask(task);
		}

		void OnJsConfirm(object sender, JSDialogEventArgs e)
		{
			var task = NotificationService
				.ShowDialog(DialogTitle, e.Message, Resources.OKButtonLabel, Resources.CancelButtonLabel)
				.ContinueWith(dialogTask =>
				{
					e.Handled = true;
					// If the dialog faults or is cancelled, Handled is still set but ReturnValue
					// is left unchanged.
					if (dialogTask.HasCompletedSuccessfully())
					{
						e.ReturnValue = dialogTask.Result.ButtonIndex == 1; //Ok button is pressed
					}
				});
			e.AddAwaitTask(task);
		}

		void OnJsPrompt(object sender, JSDialogEventArgs e)
		{
			Task task;
			// For example, a default value beginning with "gap:" returns as handled, with no
			// dialog shown and no Result set.
			if (gapBridgeMessagePrefixes.Any(prefix => e.DefaultValue.StartsWith(prefix)))
			{
				e.Handled = true;
				return;
			}

			// On success Result receives the entered text and ReturnValue is true only for button
			// index 1; on failure only Handled is set.
			task = NotificationService
				.ShowDialog(DialogTitle, e.Message, e.DefaultValue, Resources.OKButtonLabel, Resources.CancelButtonLabel)
				.ContinueWith(dialogTask => { e.Handled = true; if (dialogTask.HasCompletedSuccessfully()) { e.Result = dialogTask.Result.Message; e.ReturnValue = dialogTask.Result.ButtonIndex == 1;} });
			e.AddAwaitTask(task);

		}

		void OnRequestAuthCredentials(object sender, RequestAuthCredentialsEventArgs args)
		{
			// Credentials are supplied only for proxy challenges when a default system proxy
			// exists; other challenges leave IsSuccessful unset.
			if (args.IsProxy && WebRequest.DefaultWebProxy != null)
			{
				var networkCredential = WebRequest.DefaultWebProxy.Credentials as NetworkCredential;
				// Credentials configured on the system proxy are used first; a credential with no
				// user name falls through to the credential store.
				if (networkCredential != null && !string.IsNullOrEmpty(networkCredential.UserName))
				{
					args.Username = networkCredential.UserName;
					args.Password = networkCredential.Password;
					args.IsSuccessful = true;
				}
				else
				{
					// The store key is per host, so host proxy1 gives Credentials_proxy1 and each
					// proxy keeps its own login.
					var settings = new CredentialStoreSettings(string.Format("Credentials_{0}", args.Host));
					settings.LoginDialogHeader = string.Format("Telerik AppBuilder simulator authentication with {0}", args.Host);
					settings.LoginDialogMessage = string.Format("The Telerik AppBuilder simulator needs to authenticate with the following proxy server: {0}. To continue your work, provide your login credentials for the proxy server.", args.Host);
					// A null token leaves the challenge unanswered; otherwise the token is
					// disposed after its name and password are copied into the args.
					var credentialToken = CredentialStoreService.GetCredentials(settings);
					if (credentialToken != null)
					{
						args.Username = credentialToken.Credentials.UserName;
						args.Password = credentialToken.Credentials.Password;
						args.IsSuccessful = true;
						credentialToken.Dispose();
					}
				}
			}
		}

		void OnBeforeResourceLoading(object sender, BeforeResourceLoadingEventArgs e)
		{
			this.RequestResourceService.BeforeResourceLoad(e);
		}

		private void OnConsoleMessage(object sender, ConsoleMessageEventArgs e)
		{
			var source = e.Source;
			var prefix = "local://simulator/";

			if (!string.IsNullOrEmpty(source) && source.StartsWith(prefix))
			{
				source = source.Substring(prefix.Length).TrimStart(new[] { '/' });
			}
			var logMessage = string.Format("{0} at {1} (line: {2})", e.Message, source, e.Line);

			this.LogSender.SendLog(logMessage);
		}

		private void OnRequestResource(object sender, RequestResourceEventArgs args)
		{
			this.RequestResourceService.ProcessRequest(args);
		}

		void OnLoadStarted(object sender, LoadEventArgs e)
		{
			// Frame loads other than the main frame do not get the setup script.
			if (e.IsMainFrame)
			{
				this.simulatorWebView.ExecuteScript(Telerik.BlackDragon.Client.Properties.Resources.SimulatorSetupJavaScript);
			}
		}

		void OnSimulatorLoadCompleted(object sender, EventArgs e)
		{
			// Fires Cordova's native-ready channel after the page loads; if that throws, for
			// example because cordova is not defined yet, window._nativeReady is set instead.
			simulatorWebView.ExecuteScript(@"
			try
			{
				cordova.require('cordova/channel').onNativeReady.fire();
			}
			catch(e)
			{
				window._nativeReady = true;
			}");
			
		}

		void OnSimulatorDataChanged(object sender, SimulatorDataChangedEventArgs e)
		{
			// Updates that arrive before the view initializes are dropped, not queued.
			if (simulatorWebView != null && simulatorWebView.IsInitialized)
			{
				simulatorWebView.ExecuteScript(e.UpdateScript);
			}
		}

		private void RaiseSimulatorLoaded()
		{
			// The delegate is copied locally so that a handler removed between the null check and
			// the call cannot cause a null invocation; the two raise methods below do the same.
			EventHandler handler = SimulatorLoaded;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void RaiseSimulatorUnloaded()
		{
			EventHandler handler = SimulatorUnloaded;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void RaiseSimulatorRefreshed()
		{
			EventHandler handler = SimulatorRefreshed;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
