/*
 * Lets the user pick the app's home page HTML file. Its directory becomes the configuration's
 * BasePath and its file name the IndexFileName. CloseDoalog is then raised with true, or with
 * false when the browse dialog returns nothing.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    [Export]
    public class SelectWorkingFolderViewModel : ViewModelBase
    {
        /// <summary>
        /// Raises CloseDoalog with the given flag, copying the handler first so an unsubscribe
        /// cannot leave a null to invoke.
        /// </summary>
        protected virtual void OnCloseDoalog(EventArgs<bool> e)
        {
            var handler = CloseDoalog;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<EventArgs<bool>> CloseDoalog;

        public DelegateCommand BrowseForFolderCommand { get; set; }

        [Import]
        public IFileDialogService FileDialogService { get; set; }

        [Import]
        public SimulatorConfiguration Configuration { get; set; }

        public SelectWorkingFolderViewModel()
        {
            this.BrowseForFolderCommand = new DelegateCommand(this.OnBrowseForFolder);
        }

        private void OnBrowseForFolder()
        {
            // Without an imported dialog service the command does nothing and no close event is
            // raised.
            if (this.FileDialogService != null)
            {
                var chosenFile = this.FileDialogService.BrowseForSingleFile(new FileTypeFilter("Home page file", "html"));

                // Starts as false, so a canceled browse still closes the dialog, reporting no
                // selection.
                var closeDialogargs = new EventArgs<bool>(false);
                if (chosenFile != null)
                {
                    // For C:\app\www\index.html, BasePath becomes C:\app\www and IndexFileName
                    // becomes index.html.
                    this.Configuration.BasePath = Path.GetDirectoryName(chosenFile.FullPath);
                    this.Configuration.IndexFileName = Path.GetFileName(chosenFile.FullPath);

                    closeDialogargs = new EventArgs<bool>(true);
                }

                this.OnCloseDoalog(closeDialogargs);
            }
        }
    }
}
