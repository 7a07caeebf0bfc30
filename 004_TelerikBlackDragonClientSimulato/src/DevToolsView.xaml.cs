/*
 * A WPF control that hosts developer tools content and resizes its container when the tools dock
 * to the bottom or the right, keeping a separate remembered size for each side. MEF supplies the
 * view model. Assigning it subscribes the view to the model's Focused and DockSideChanged events
 * and makes the model the binding source. Focus requests are passed on to the hosted content. Dock
 * changes are applied later on the UI thread through the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.MobileSimulator.ViewModels;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Controls.Primitives;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Client.Core;
using System.Windows.Threading;

namespace Telerik.BlackDragon.Client.Simulator
{
	/// <summary>
	/// Interaction logic for DevToolsView.xaml
	/// </summary>
    [Export]
	public partial class DevToolsView : UserControl
	{
		/// <summary>
		/// Remembered pane sizes in device-independent units, starting at 300. Each is saved when
		/// the pane leaves that side and restored when it returns.
		/// </summary>
		double rightPaneWidth = 300;
		double bottomPaneHeight = 300;

		public DevToolsView()
		{
			this.InitializeComponent();
		}

		void OnFocused(object sender, EventArgs e)
		{
			// The container's content must be a UIElement for this cast to succeed.
			var content = (UIElement)this.DevToolsContainer.Content;
			content.Focus();
		}

        void OnDockSideChanged(object sender, EventArgs<DockSide> e)
		{
			// BeginInvoke queues the resize on the UI thread and returns without waiting.
			this.Dispatcher.BeginInvoke(() =>
			{
                // Bottom and Undocked both take the else branch and get the bottom-pane layout.
                if (e.Value == DockSide.Right)
				{
					if(!double.IsNaN(this.DevToolsContainer.Height))
					{
						// save the height of DevToolsContainer
						this.bottomPaneHeight = this.DevToolsContainer.Height;
					}
					// NaN means auto size, so the pane stretches to full height while docked
					// right.
					this.DevToolsContainer.Height = double.NaN;
					this.DevToolsContainer.Width = this.rightPaneWidth;
				}
				else
				{
					if(!double.IsNaN(this.DevToolsContainer.Width))
					{
						// save the width of DevToolsContainer
						this.rightPaneWidth = this.DevToolsContainer.Width;
					}
					this.DevToolsContainer.Width = double.NaN;
					this.DevToolsContainer.Height = this.bottomPaneHeight;
				}
			});
		}

        [Import]
        public DevToolsViewModel ViewModel
        {
            // The property has only a setter, and each assignment adds another subscription to
            // both events.
            set
            {
                value.Focused += this.OnFocused;
                value.DockSideChanged += this.OnDockSideChanged;
                this.DataContext = value;
            }
        }
	}
}
