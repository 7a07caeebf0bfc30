/*
 * Event data that exposes a build request, plus the Cancel flag from CancelEventArgs that a
 * handler can set.
 */
using System.ComponentModel;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Project
{
    public class BuildingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// The request is fixed at construction.
        /// </summary>
        private readonly BuildRequestData buildRequest;

        public BuildingEventArgs(BuildRequestData buildRequest)
        {
            this.buildRequest = buildRequest;
        }

        public BuildRequestData BuildRequest
        {
            get { return this.buildRequest; }
        }
    }
}
