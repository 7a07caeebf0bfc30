/*
 * Event data raised before a resource loads, letting handlers add request headers.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System;

    public abstract class BeforeResourceLoadingEventArgs : EventArgs
    {
        public abstract void AddHeader(string headerName, string value);
    }
}
