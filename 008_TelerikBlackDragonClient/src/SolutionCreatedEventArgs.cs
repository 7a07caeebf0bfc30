/*
 * Event data carrying the solution model given at construction, stored read-only and returned
 * unchanged by Solution, null included.
 */
using System;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client
{
    public class SolutionCreatedEventArgs : EventArgs
    {
        private readonly ISolutionModel solution;

        public ISolutionModel Solution
        {
            get { return this.solution; }
        }

        public SolutionCreatedEventArgs(ISolutionModel solution)
        {
            this.solution = solution;
        }
    }
}
