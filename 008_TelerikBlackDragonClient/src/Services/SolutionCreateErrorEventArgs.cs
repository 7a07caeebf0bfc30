/*
 * Event arguments pairing a solution name with an exception. Both are stored in readonly fields
 * set once by the constructor and exposed through getter-only properties, so handlers cannot
 * change them.
 */
using System;

namespace Telerik.BlackDragon.Client.Services
{
    public class SolutionCreateErrorEventArgs : EventArgs
    {
        private readonly string solutionName;
        private readonly Exception exception;

        public string SolutionName
        {
            get
            {
                return this.solutionName;
            }
        }

        public Exception Exception
        {
            get
            {
                return this.exception;
            }
        }

        public SolutionCreateErrorEventArgs(string solutionName, Exception exception)
        {
            this.solutionName = solutionName;
            this.exception = exception;
        }
    }
}
