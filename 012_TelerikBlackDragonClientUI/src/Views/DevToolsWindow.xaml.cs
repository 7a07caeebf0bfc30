/*
 * Provides the dev tools window as a MEF export of IDevToolsView. It maps the view model to
 * DataContext and forwards Show, Close and Closed to the window.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.BlackDragon.Client.UI.DevTools;


namespace Telerik.BlackDragon.Client.UI.Views
{
    [Export(typeof(IDevToolsView))]
    public partial class DevToolsWindow : Window, IDevToolsView
    {
        #region  Properties

        public object ViewModel
        {
            get
            {
                return this.DataContext;
            }

            set
            {
                this.DataContext = value;
            }
        }

        #endregion

        #region  Other members

        public DevToolsWindow()
        {
            this.InitializeComponent();
        }

        #endregion

        void IDevToolsView.Show()
        {
            // Inside the explicit implementation, this.Show() binds to the Window's public Show,
            // not back to this method, so there is no recursion; Close works the same way.
            this.Show();
        }

        void IDevToolsView.Close()
        {
            this.Close();
        }

        event EventHandler IDevToolsView.Closed
        {
            add
            {
                this.Closed += value;
            }

            remove
            {
                this.Closed -= value;
            }
        }
    }
}
