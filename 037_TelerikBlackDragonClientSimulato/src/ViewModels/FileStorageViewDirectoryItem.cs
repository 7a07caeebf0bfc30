/*
 * Represents one simulated storage type as a bindable row. Its name and tooltip come from
 * StorageType extension methods. Path reads and writes the matching folder setting in the shared
 * settings object, so the item itself stores no path.
 */
using Telerik.BlackDragon.Client.Simulator.Extensions;
using Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    using StorageType = Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects.StorageType;

    public class FileStorageViewDirectoryItem : NotificationObject
    {
        private readonly ISimulatorSettings settings;

        public StorageType StorageType { get; private set; }

        public string DisplayName
        {
            get { return this.StorageType.GetDisplayShortName(); }
        }

        public string ToolTip
        {
            get { return this.StorageType.GetDisplayDescription(); }
        }

        public string Path
        {
            get { return this.settings.GetFileStorageSettingValue(this.StorageType);  }
            set
            {
                this.settings.SetFileStorageSettingValue(this.StorageType, value);

                // The setter writes to settings and raises the notification on every assignment,
                // even when the path is unchanged.
                this.RaisePropertyChanged(() => this.Path);
            }
        }

        public FileStorageViewDirectoryItem(StorageType storageType, ISimulatorSettings settings)
        {
            this.StorageType = storageType;
            this.settings = settings;
        }
    }
}
