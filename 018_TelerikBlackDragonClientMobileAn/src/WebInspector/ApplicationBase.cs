/*
 * Holds the state shared by inspectable Android applications: an identifier, the owning device, a
 * display name that raises change notification, and a synchronized collection of web views.
 * Outside code sees that collection only through the observable Views wrapper. Subclasses add,
 * look up, prune and clear views through the protected helpers. Every removal path disposes the
 * removed views, and Dispose clears them all.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    internal abstract class ApplicationBase : NotificationObject, IInspectableApplication
    {
        /// <summary>
        /// This is the only mutable store of views. Views wraps it, so outside code can observe the
        /// views but cannot add or remove them.
        /// </summary>
        private readonly SynchronizedObservableCollection<IRemoteDebuggable> views;
        private string displayName;

        public abstract string ApplicationIdentifier { get; }
        public string Identifier { get; private set; }

        public AndroidDevice Device { get; private set; }

        public string DisplayName
        {
            get
            {
                return this.displayName;
            }

            protected set
            {
                // PropertyChanged is raised only when the value actually changes, so assigning the
                // same name again notifies nobody.
                if (this.displayName != value)
                {
                    this.displayName = value;
                    this.RaisePropertyChanged("DisplayName");
                }
            }
        }

        public IObservableEnumerable<IRemoteDebuggable> Views { get; private set; }

        internal ApplicationBase(string identifier, AndroidDevice device)
        {
            this.Identifier = identifier;
            this.Device = device;
            this.views = new SynchronizedObservableCollection<IRemoteDebuggable>();
            this.Views = this.views.ToObservableEnumerable();
        }

        public void Dispose()
        {
            this.ClearAllViews();
        }

        protected void AddView(WebViewBase webView)
        {
            this.views.Add(webView);
        }

        protected WebViewBase GetOrAddView(Func<IRemoteDebuggable, bool> viewSelector, Func<WebViewBase> viewCreator)
        {
            // The cast holds because AddView accepts only WebViewBase, so every stored view is
            // one.
            var view = (WebViewBase)this.views.FirstOrDefault(viewSelector);
            // The factory runs only when no existing view matches the selector, so the view object
            // is reused on later lookups.
            if (view == null)
            {
                view = viewCreator();
                this.AddView(view);
            }

            return view;
        }

        protected void RemoveMatchingViews(Func<IRemoteDebuggable, bool> selector)
        {
            // Matches are copied to an array first, so the collection is not modified while it is
            // being enumerated.
            var viewsToRemove = this.views.Where(selector).ToArray();
            foreach (var view in viewsToRemove)
            {
                this.views.Remove(view);
                view.Dispose();
            }
        }

        protected void ClearAllViews()
        {
            // The views are snapshotted and the collection is cleared before any disposal, so
            // observers see every view gone before each one is disposed.
            var viewsArray = this.views.ToArray();
            this.views.Clear();

            foreach (var view in viewsArray)
            {
                view.Dispose();
            }
        }
    }
}
