/*
 * Shows the start page when the IDE finishes initializing, unless a solution began opening first,
 * and later hides it whenever a solution finishes opening. Once MEF has satisfied its imports, the
 * controller records BeforeOpenSolution events and registers for VsInitialized through
 * EventHelper.HandleOnce. On initialization it drops the before-open subscription and subscribes
 * to AfterOpenSolution to hide the page. That subscription is disposed when the solution listener
 * service raises Disposing.
 */
namespace Telerik.BlackDragon.Client.StartPage.Controllers
{
	using System;
	using System.ComponentModel.Composition;
	using System.Reactive.Linq;
	using Telerik.BlackDragon.Client.Services.SolutionListener;
	using Telerik.BlackDragon.Client.StartPage.Services;
	using Telerik.BlackDragon.Common.Helpers;

	public class StartPageController : IController, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Set when a solution starts opening before the IDE reports that it is initialized; read
		/// only in OnVsInitialized.
		/// </summary>
		private bool isBeforeOpenSolutionCalled = false;
		private IDisposable beforeOpenSolutionSubscription;

		[Import]
		public ISelnoRex SelnoRex { get; set; }

		[Import]
		public IStartPageService StartPageService { get; set; }

		[Import]
		public ISolutionListenerService SolutionListenerService { get; set; }

		/// <inheritdoc />
		public void OnImportsSatisfied()
		{
			this.AttachShowOnStartupEventHandlers();
		}

		private void AttachShowOnStartupEventHandlers()
		{
			this.beforeOpenSolutionSubscription = Observable.FromEventPattern<SolutionBeforeOpenEventArgs>(
				handler => this.SolutionListenerService.BeforeOpenSolution += handler,
				handler => this.SolutionListenerService.BeforeOpenSolution -= handler)
				.Subscribe(_ =>
				{
					isBeforeOpenSolutionCalled = true;
				});

			EventHelper.HandleOnce(
				(s, e) => this.OnVsInitialized(),
				handler => this.SelnoRex.VsInitialized += handler,
				handler => this.SelnoRex.VsInitialized -= handler);
		}

		private void OnVsInitialized()
		{
			// A solution opened during launch suppresses the start page.
			if (!isBeforeOpenSolutionCalled)
			{
				this.StartPageService.ShowIfEnabled();
			}

			// The flag is no longer needed after initialization, so the before-open listener is
			// disposed before the after-open listener is attached.
			this.beforeOpenSolutionSubscription.Dispose();
			this.AttachSolutionOpenEventHandler();
		}

		private void AttachSolutionOpenEventHandler()
		{
			var openSolutionSubscription = Observable.FromEventPattern<SolutionAfterOpenEventArgs>(
				handler => this.SolutionListenerService.AfterOpenSolution += handler,
				handler => this.SolutionListenerService.AfterOpenSolution -= handler)
				.Subscribe(_ =>
				{
					this.StartPageService.Hide();
				});

			// Disposes the after-open subscription when the solution listener service is
			// disposing.
			EventHelper.HandleOnce(
				(s, e) =>
				{
					openSolutionSubscription.Dispose();
				},
				handler => this.SolutionListenerService.Disposing += handler,
				handler => this.SolutionListenerService.Disposing -= handler);
		}
	}
}
