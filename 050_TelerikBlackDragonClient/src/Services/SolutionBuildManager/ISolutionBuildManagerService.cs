using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.BlackDragon.Client.Services.SolutionBuildManager
{
    /// <summary>
    /// UpdateSolutionBegin and UpdateSolutionStartUpdate both carry cancellable args, so a handler
    /// on either one can stop a build. If any handler cancels, expect UpdateSolutionCancel in place
    /// of UpdateSolutionDone. GetActiveProjectConfiguration returns null both for a missing
    /// hierarchy and when no configuration exists for it, so callers must check for null before
    /// use. Detach handlers when Disposing fires, because no more events can be expected after that
    /// point.
    /// </summary>
    public interface ISolutionBuildManagerService
    {
        #region public events

        /// <summary>
        /// Occurs when the active IProjectConfiguration changes.
        /// </summary>
        event EventHandler<ActiveProjectConfigurationChangeEventArgs> ActiveProjectConfigurationChange;

        /// <summary>
        /// Occurs when an update solution operation is beginning.  This
        /// provides notification to listeners that a solution update is
        /// about to occur, and a listener has the opportunity to cancel
        /// the update.
        /// </summary>
        event EventHandler<UpdateSolutionCancellableEventArgs> UpdateSolutionBegin;

        /// <summary>
        /// Occurs when an update solution operation is starting.  This
        /// provides a last chance for cancellation of the operation.
        /// </summary>
        event EventHandler<UpdateSolutionCancellableEventArgs> UpdateSolutionStartUpdate;

        /// <summary>
        /// Occurs when an update solution operation is canceled.
        /// </summary>
        event EventHandler UpdateSolutionCancel;

        /// <summary>
        /// Occurs when an update solution operation has completed.
        /// </summary>
        event EventHandler<UpdateSolutionDoneEventArgs> UpdateSolutionDone;

        /// <summary>
        /// Occurs when the service is disposing.
        /// </summary>
        event EventHandler Disposing;

        #endregion

        #region public methods

        /// <summary>
        /// Gets the active IProjectConfiguration for an IVsHierarchy, or
        /// null if no hierarchy is specified or if there is no type of
        /// IProjectConfiguration for the specified IVsHierarchy.
        /// </summary>
        /// 
        /// <param name="hierarchy"> IVsHierarchy specifying the project for
        /// which to return the active IProjectConfiguration.
        /// </param>
        /// 
        /// <returns>
        /// The IProjectConfiguration for the specified IVsHierarchy, or
        /// null if none was available for the specified IVsHierarchy.
        /// </returns>
        IProjectConfiguration GetActiveProjectConfiguration(IVsHierarchy hierarchy);

        #endregion
    }
}
