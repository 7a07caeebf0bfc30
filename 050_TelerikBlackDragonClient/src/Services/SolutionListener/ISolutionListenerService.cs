using System;

namespace Telerik.BlackDragon.Client.Services.SolutionListener
{
    /// <summary>
    /// Notifies clients of events dealing with the loading, unloading, opening, and closing of the current solution.
    /// </summary>
    public interface ISolutionListenerService
    {
        #region Events

        /// <summary>
        /// Occurs before a solution is opened.
        /// </summary>
        event EventHandler<SolutionBeforeOpenEventArgs> BeforeOpenSolution;

        /// <summary>
        /// Occurs after a solution is opened.
        /// </summary>
        event EventHandler<SolutionAfterOpenEventArgs> AfterOpenSolution;

        /// <summary>
        /// Occurs before a solution is closed.
        /// </summary>
        event EventHandler<SolutionCloseEventArgs> BeforeCloseSolution;

        /// <summary>
        /// Occurs after a solution is closed.
        /// </summary>
        event EventHandler<SolutionCloseEventArgs> AfterCloseSolution;

        /// <summary>
        /// Ask clients whether the solution can be closed.
        /// </summary>
        event EventHandler<SolutionQueryCloseEventArgs> QueryCloseSolution;

        /// <summary>
        /// Occurs before background load of projects begins for a solution.
        /// </summary>
        event EventHandler BeforeBackgroundSolutionLoadBegins;

        /// <summary>
        /// Occurs after background load of projects completes for a solution.
        /// </summary>
        event EventHandler AfterBackgroundSolutionLoadComplete;

        /// <summary>
        /// Occurs before background load of a batch of projects.
        /// </summary>
        event EventHandler<SolutionQueryLoadProjectBatchEventArgs> QueryBackgroundLoadProjectBatch;

        /// <summary>
        /// Occurs after a project is loaded.
        /// </summary>
        event EventHandler<SolutionLoadProjectEventArgs> AfterLoadProject;

        /// <summary>
        /// Occurs after a project is opened.
        /// </summary>
        event EventHandler<SolutionOpenProjectEventArgs> AfterOpenProject;

        /// <summary>
        /// Occurs before a project is closed.
        /// </summary>
        event EventHandler<SolutionCloseProjectEventArgs> BeforeCloseProject;

        /// <summary>
        /// Ask clients whether a project can be closed.
        /// </summary>
        event EventHandler<SolutionQueryCloseProjectEventArgs> QueryCloseProject;

        /// <summary>
        /// Occurs before a project is unloaded.
        /// </summary>
        event EventHandler<SolutionUnloadProjectEventArgs> BeforeUnloadProject;

        /// <summary>
        /// Ask clients whether a project can be unloaded.
        /// </summary>
        event EventHandler<SolutionQueryUnloadProjectEventArgs> QueryUnloadProject;

        /// <summary>
        /// Occurs before loading of a project batch.
        /// </summary>
        event EventHandler<SolutionLoadProjectBatchEventArgs> BeforeLoadProjectBatch;

        /// <summary>
        /// Occurs after loading of a project batch.
        /// </summary>
        event EventHandler<SolutionLoadProjectBatchEventArgs> AfterLoadProjectBatch;

        /// <summary>
        /// Occurs when disposing the service.
        /// </summary>
        event EventHandler Disposing;

        #endregion
    }
}
