/*
 * Lists the simulated storage types and lets the user choose a host folder for each. Once MEF has
 * satisfied the imports, two item lists are built: a legacy list with only Persistent and
 * Temporary, and a full list with one item per StorageType value. FileStorageItems returns one of
 * them according to the Cordova file plugin version reported by the utilities.
 * ChooseDirectoryCommand opens a folder browser at the item's storage root and writes the chosen
 * folder into the item, which saves it in settings.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    [Export]
    public class FileStorageViewModel : SimulatorPaneBarViewModel, IPartImportsSatisfiedNotification
    {
        private const string SelectFolderDialogDescriptionMessage =
            "Select the folder which you want to use as a root of the simulated device file system.";

        private readonly DelegateCommand<FileStorageViewDirectoryItem> chooseDirectoryCommand;

        /// <summary>
        /// Both lists stay null until OnImportsSatisfied runs.
        /// </summary>
        private IList<FileStorageViewDirectoryItem> legacyFileStorageItems;
        private IList<FileStorageViewDirectoryItem> fileStorageItems;

        [Import]
        public ISimulatorSettings Settings { get; set; }

        [Import]
        internal ICordovaFileObjectsUtils CordovaFileObjectsUtils { get; set; }

        [Import]
        internal IFileDialogService FileDialogService { get; set; }

        /// <summary>
        /// The plugin version is checked on every read, but no change notification is raised here
        /// when it switches.
        /// </summary>
        public IEnumerable<FileStorageViewDirectoryItem> FileStorageItems
        {
            get
            {
                if (this.IsLegacyCordovaFilePluginVersion)
                {
                    return this.legacyFileStorageItems;
                }

                return this.fileStorageItems;
            }
        }

        public ICommand ChooseDirectoryCommand
        {
            get { return this.chooseDirectoryCommand; }
        }

        public bool IsLegacyCordovaFilePluginVersion
        {
            get { return this.CordovaFileObjectsUtils.IsLegacyCordovaFilePluginVersion; }
        }

        public FileStorageViewModel()
        {
            this.chooseDirectoryCommand = new DelegateCommand<FileStorageViewDirectoryItem>(this.ChooseStorageFolder);
        }

        /// <summary>
        /// The items are built here rather than in the constructor because each one captures
        /// Settings, which is still null before the imports are satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.InitializeFileStorageItems();
        }

        private void InitializeFileStorageItems()
        {
            this.legacyFileStorageItems =
                new List<FileStorageViewDirectoryItem>
                    {
                        new FileStorageViewDirectoryItem(
                            StorageType.Persistent,
                            this.Settings),
                        new FileStorageViewDirectoryItem(
                            StorageType.Temporary,
                            this.Settings)
                    };

            // Builds one item per value returned for StorageType, so a new enum value gets a row
            // without changes here.
            var availableStorageTypes = EnumHelper.GetValues<StorageType>();
            this.fileStorageItems =
                availableStorageTypes.Select(x => 
            new FileStorageViewDirectoryItem(x, this.Settings)).ToList();
        }

        private void ChooseStorageFolder(FileStorageViewDirectoryItem item)
        {
            string selectedFile;
            // If the dialog is canceled, the item's path and its setting stay as they were.
            if (this.TryChooseFolder(this.GetStorageRootFolder(item.StorageType), out selectedFile))
            {
                item.Path = selectedFile;
            }
        }

        private string GetStorageRootFolder(StorageType storageType)
        {
            return this.CordovaFileObjectsUtils.GetStorageRoot(storageType);
        }

        /// <summary>
        /// Returns true with the chosen full path only when the dialog yields a folder; otherwise
        /// returns false and result is an empty string.
        /// </summary>
        private bool TryChooseFolder(string selectedPath, out string result)
        {
            result = string.Empty;

            var chosenFolder = this.FileDialogService.BrowseForFolder(selectedPath, SelectFolderDialogDescriptionMessage);

            if (chosenFolder != null)
            {
                result = chosenFolder.FullPath;
                return true;
            }

            return false;
        }
    }
}
