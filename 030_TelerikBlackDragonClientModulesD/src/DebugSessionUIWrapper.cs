using System;
using System.Threading;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.UI.DevTools;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator
{
    /// <summary>
    /// Wrapper class for the cloud debug session view.
    /// Owns <see cref="IDevToolsView"/> and its lifetime.
    /// </summary>
    public class DebugSessionUIWrapper
    {
        /// <summary>
        /// Every view operation is posted here, so the view is created, shown, focused and closed
        /// on this context.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext;
        private readonly ICloudCodeDebugViewFactory cloudCodeDebugViewFactory;
        private readonly string debugSessionSocketUrl;

        /// <summary>
        /// Null both before the first Show and after the view closes; OnClosed resets it, so the
        /// next Show builds a new view.
        /// </summary>
        private IDevToolsView currentView;

        /// <summary>
        /// 1 while a posted create is pending, so later Show calls do not start another one.
        /// </summary>
        private int isCreating;

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugSessionUIWrapper" /> class.
        /// </summary>
        /// <param name="cloudCodeDebugViewFactory">The cloud code debug view factory.</param>
        /// <param name="debugSessionSocketUrl">The debug session socket URL.</param>
        /// <param name="synchronizationContext">The synchronization context.</param>
        public DebugSessionUIWrapper(
            ICloudCodeDebugViewFactory cloudCodeDebugViewFactory,
            string debugSessionSocketUrl,
            SynchronizationContext synchronizationContext)
        {
            this.cloudCodeDebugViewFactory = cloudCodeDebugViewFactory;
            this.debugSessionSocketUrl = debugSessionSocketUrl;
            this.synchronizationContext = synchronizationContext;
        }

        /// <summary>
        /// Shows the wrapped <see cref="IDevToolsView"/> instance.<br/>
        /// If the view isn't yet created, create it and initialize it.
        /// </summary>
        public void Show()
        {
            // This check runs before the posted work; the isCreating flag keeps two quick Show
            // calls while the view is still null from posting two creates.
            if (this.currentView == null)
            {
                if (Interlocked.CompareExchange(ref this.isCreating, 1, 0) != 0)
                {
                    return;
                }
                // Async lambda passed to Post: exceptions thrown by Create are not observed by
                // Show's caller.
                this.synchronizationContext.Post(async () =>
                {
                    try
                    {
                        await this.CreateAndInitialize();
                    }
                    finally
                    {
                        Interlocked.Exchange(ref this.isCreating, 0);
                    }
                    // Runs only after creation completes, so currentView is set here unless the
                    // view closed in the meantime.
                    this.currentView.Show();
                });
            }
            else
            {
                this.synchronizationContext.Post(() =>
                {
                    // Explicitly focus the view even if it's been shown already.
                    this.currentView.Focus();
                });
            }
        }

        /// <summary>
        /// Cleanups the wrapper instance.
        /// Internally it closes the wrapped <see cref="IDevToolsView"/> instance.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.currentView != null)
            {
                // Close is called directly, not posted to the synchronization context; the Closed
                // event then clears currentView through OnClosed.
                this.currentView.Close();
            }
        }

        private async Task CreateAndInitialize()
        {
            this.currentView = await this.cloudCodeDebugViewFactory.Create(this.debugSessionSocketUrl);
            // Subscribed so the wrapper forgets a view the user closes and recreates it on the
            // next Show.
            this.currentView.Closed += this.OnClosed;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Unsubscribes before clearing the field so the closed view holds no reference back to
            // this wrapper.
            this.currentView.Closed -= this.OnClosed;
            this.currentView = null;
        }
    }
}
