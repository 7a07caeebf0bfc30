/*
 * Reports the end of a solution update, with the success, modified and cancel-command flags
 * already converted from the integers Visual Studio passes.
 */
using System;

namespace Telerik.BlackDragon.Client.Services.SolutionBuildManager
{
    public class UpdateSolutionDoneEventArgs : EventArgs
    {
        public bool Succeeded { get; private set; }
        public bool Modified { get; private set; }
        public bool CancelCommand { get; private set; }

        public UpdateSolutionDoneEventArgs(bool succeeded, bool modified, bool cancelCommand)
        {
            Succeeded = succeeded;
            Modified = modified;
            CancelCommand = cancelCommand;
        }
    }
}
