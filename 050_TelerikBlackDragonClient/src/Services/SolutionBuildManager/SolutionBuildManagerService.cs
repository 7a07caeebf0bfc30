/*
 * Turns Visual Studio solution build notifications into .NET events and looks up a project's
 * active build configuration. The constructor fetches the build manager from the injected
 * ISelnoRex, registers this object as its update-events sink and keeps the returned cookie. When
 * ISelnoRex raises Disposing, the service raises its own Disposing and then unregisters with that
 * cookie. Each IVsUpdateSolutionEvents callback goes through one of the RaiseEvent helpers, which
 * report S_OK to Visual Studio whatever the handlers do.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Services.SolutionBuildManager
{
    [Export(typeof(ISolutionBuildManagerService))]
    public class SolutionBuildManagerService : ISolutionBuildManagerService, IVsUpdateSolutionEvents
    {
        private readonly ISelnoRex selnoRex;
        private readonly uint solutionBuildCookie;
        private readonly IVsSolutionBuildManager solutionBuildManager;
        private readonly SynchronizationContext synchronizationContext;

        public event EventHandler<ActiveProjectConfigurationChangeEventArgs> ActiveProjectConfigurationChange;
        public event EventHandler<UpdateSolutionCancellableEventArgs> UpdateSolutionBegin;
        public event EventHandler<UpdateSolutionCancellableEventArgs> UpdateSolutionStartUpdate;
        public event EventHandler UpdateSolutionCancel;
        public event EventHandler<UpdateSolutionDoneEventArgs> UpdateSolutionDone;

        public event EventHandler Disposing;

        [ImportingConstructor]
        public SolutionBuildManagerService(ISelnoRex selnoRex, SynchronizationContext synchronizationContext)
        {
            this.synchronizationContext = synchronizationContext;
            this.selnoRex = selnoRex;

            solutionBuildManager = this.selnoRex.GetService<IVsSolutionBuildManager, SVsSolutionBuildManager>();
            // ThrowOnFailure turns a failing HRESULT into an exception, so construction fails if
            // registration is refused; the cookie is the only handle for unregistering later.
            ErrorHandler.ThrowOnFailure(solutionBuildManager.AdviseUpdateSolutionEvents(this, out solutionBuildCookie));

            // Hooks ISelnoRex.Disposing through the given add and remove lambdas so
            // OnPackageDisposing can run when it fires.
            EventHelper.HandleOnce((o, e) => OnPackageDisposing(),
                handler => this.selnoRex.Disposing += handler,
                handler => this.selnoRex.Disposing -= handler);
        }

        public int UpdateSolution_Begin(ref int pfCancelUpdate)
        {
            int result;
            UpdateSolutionCancellableEventArgs args = null;
            // The factory assigns args as a side effect so the Cancel flag that handlers set can
            // be read back after the event is raised.
            result = RaiseEvent(UpdateSolutionBegin, () => args = new UpdateSolutionCancellableEventArgs());

            // If the factory never ran, args stays null and 0 lets the build go on; a handler that
            // sets Cancel = true makes pfCancelUpdate 1.
            pfCancelUpdate = args != null ? Convert.ToInt32(args.Cancel) : 0;
            return result;
        }

        public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
        {
            // Convert.ToBoolean maps any nonzero flag to true, so fSucceeded = 1 and fModified = 0
            // give Succeeded true and Modified false.
            return RaiseEvent(UpdateSolutionDone, () => new UpdateSolutionDoneEventArgs(Convert.ToBoolean(fSucceeded), Convert.ToBoolean(fModified), Convert.ToBoolean(fCancelCommand)));
        }

        public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
        {
            int result;
            UpdateSolutionCancellableEventArgs args = null;
            // Same cancel read-back as UpdateSolution_Begin, applied to the start-update
            // notification.
            result = RaiseEvent(UpdateSolutionStartUpdate, () => args = new UpdateSolutionCancellableEventArgs());

            pfCancelUpdate = args != null ? Convert.ToInt32(args.Cancel) : 0;
            return result;
        }

        public int UpdateSolution_Cancel()
        {
            return RaiseEvent(UpdateSolutionCancel);
        }

        public int OnActiveProjectCfgChange(IVsHierarchy pIVsHierarchy)
        {
            return RaiseEvent(ActiveProjectConfigurationChange, () => new ActiveProjectConfigurationChangeEventArgs(pIVsHierarchy));
        }

        public IProjectConfiguration GetActiveProjectConfiguration(IVsHierarchy hierarchy)
        {
            // Stays null unless the delegate below finds a configuration, so a null hierarchy or a
            // failed lookup returns null.
            IProjectConfiguration configuration = null;

            this.synchronizationContext.Send(() =>
            {
                configuration = GetActiveConfigurationOnUiThread(hierarchy);
            });

            return configuration;
        }

        /// <summary>
        /// This is not thread safe, the threading should be moved elsewhere but is good enough for now for our current use cases.
        /// </summary>
        private IProjectConfiguration GetActiveConfigurationOnUiThread(IVsHierarchy hierarchy)
        {
            if (hierarchy != null)
            {
                // FindActiveProjectCfg fills this one-element array as its out parameter; the two
                // IntPtr.Zero arguments go to its reserved slots.
                var activeConfigurationRef = new IVsProjectCfg[1];

                if (ErrorHandler.Succeeded(solutionBuildManager.FindActiveProjectCfg(
                        IntPtr.Zero,
                        IntPtr.Zero,
                        hierarchy,
                        activeConfigurationRef)))
                {
                    IVsProjectCfg projectConfiguration = activeConfigurationRef[0];

                    string canonicalName;
                    // Unlike the lookup above, a failure reading either name throws instead of
                    // returning null.
                    ErrorHandler.ThrowOnFailure(projectConfiguration.get_CanonicalName(out canonicalName));

                    string displayName;
                    ErrorHandler.ThrowOnFailure(projectConfiguration.get_DisplayName(out displayName));

                    return new ProjectConfiguration
                    {
                        CanonicalName = canonicalName,
                        DisplayName = displayName,
                    };
                }
            }

            return null;
        }

        private void OnPackageDisposing()
        {
            // Subscribers hear Disposing before the sink is unregistered, so they run while build
            // events are still connected.
            EventHelper.RaiseEvent(this, Disposing);
            solutionBuildManager.UnadviseUpdateSolutionEvents(solutionBuildCookie);
        }

        private int RaiseEvent(EventHandler handler)
        {
            EventHelper.RaiseEvent(this, handler);
            return VSConstants.S_OK;
        }

        private int RaiseEvent<TArgs>(EventHandler<TArgs> handler, Func<TArgs> getArgs)
            where TArgs : EventArgs
        {
            EventHelper.RaiseEvent(this, handler, getArgs);
            return VSConstants.S_OK;
        }
    }
}
