/*
 * Event payloads for view notifications: one carries the previous view and the new view of a
 * change, the other carries a single view. Both take their values in the constructor and expose
 * them read-only.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Services
{
    public class ViewChangedEventArgs : EventArgs
    {
        private readonly IView oldView;
        private readonly IView newView;

        public IView OldView
        {
            get { return this.oldView; }
        }

        public IView NewView
        {
            get { return this.newView; }
        }

        /// <summary>
        /// Both views are stored as given, with no checks, so either one may be null.
        /// </summary>
        public ViewChangedEventArgs(IView oldView, IView newView)
        {
            this.oldView = oldView;
            this.newView = newView;
        }
    }

    public class ViewEventArgs : EventArgs
    {
        private readonly IView view;

        public IView View
        {
            get { return this.view; }
        }

        public ViewEventArgs(IView view)
        {
            this.view = view;
        }
    }
}
