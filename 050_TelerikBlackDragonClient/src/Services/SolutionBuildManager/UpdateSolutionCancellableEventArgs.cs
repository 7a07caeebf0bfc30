/*
 * Lets handlers set Cancel to ask the build manager service to stop the solution update.
 */
using System;

namespace Telerik.BlackDragon.Client.Services.SolutionBuildManager
{
    public class UpdateSolutionCancellableEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
