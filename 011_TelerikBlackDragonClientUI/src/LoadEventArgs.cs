/*
 * Event data for a page load: the URL, and whether the load belongs to the main frame. Both are
 * set at construction.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System;

    public class LoadEventArgs : EventArgs
    {
        public bool IsMainFrame { get; private set; }

        public string Url { get; private set; }       

        public LoadEventArgs(bool isMainFrame, string url)
        {
            this.IsMainFrame = isMainFrame;
            this.Url = url;
        }
    }
}
