/*
 * Base view with no editor element and empty caption and tooltip. GetState and RestoreState save
 * or apply view state only when the editor element implements IPersistableViewState, otherwise
 * they do nothing. It also supplies property-change notification and the dispose pattern for
 * subclasses.
 */
using System;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Documents
{
    public abstract class View : IView
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual object EditorElement
        {
            get
            {
                return null;
            }
        }

        public virtual string Caption
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string ToolTip
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual void Activated()
        {
        }

        public IViewState GetState()
        {
            // Stays null when the editor element cannot persist; otherwise a new ViewState is
            // filled by the element itself.
            IViewState viewState = null;
            var persistable = this.EditorElement as IPersistableViewState;
            if (persistable != null)
            {
                viewState = new ViewState();
                persistable.Persist(viewState);
            }

            return viewState;
        }

        public void RestoreState(IViewState viewState)
        {
            // A null state, such as one returned by GetState for a non-persistable view, is
            // ignored.
            if (viewState == null)
            {
                return;
            }

            var persistable = this.EditorElement as IPersistableViewState;
            if (persistable != null)
            {
                persistable.Restore(viewState);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            // A fresh event-args object is built for each notification and passed through the
            // overridable OnPropertyChanged.
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
