/*
 * Event data that wraps one build result. Errors, Warnings and Output read straight through to it,
 * so a null result makes them throw.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Project
{
    public class BuiltEventArgs : EventArgs
    {
        private readonly BuildResultData result;

        public BuiltEventArgs(BuildResultData result)
        {
            this.result = result;
        }

        /// <summary>
        /// Each read goes to the wrapped result; nothing is copied here.
        /// </summary>
        public IEnumerable<BuildIssueData> Errors { get { return this.result.Errors; } }

        public IEnumerable<BuildIssueData> Warnings { get { return this.result.Warnings; } }

        public string Output { get { return this.result.Output; } }

        public BuildResultData Result
        {
            get
            {
                return this.result;
            }
        }
    }
}
