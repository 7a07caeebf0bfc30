/*
 * Wraps a mobile device for UI binding: identity and capability properties are read straight from
 * the device, and the wrapper adds per-device live-sync state for the project and for Ion. Each
 * flag setter acts only on a real change. It raises a property notification, then, for the enabled
 * flags, a plain event, and then recomputes the matching tooltip from the allowed/enabled pair.
 * Tooltips start with the texts that match both flags being false, so the constructor does not run
 * the update methods.
 */
using System;

using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Client.Mobile.DeviceManagement.Core.Properties;

namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement
{
    /// <summary>
    /// Notifying view model around one IMobileDevice; tooltips and flags are the only state it
    /// owns.
    /// </summary>
    public class DeviceViewModel : NotificationObject
    {
        /// <summary>
        /// Every pass-through property reads this device on each access, so values reflect the
        /// device at read time rather than at construction.
        /// </summary>
        private readonly IMobileDevice mobileDevice;

        /// <summary>
        /// For each target, Allowed selects which tooltip branch applies, and Enabled only chooses
        /// between the enabled and disabled texts once Allowed is true.
        /// </summary>
        private bool isProjectLiveSyncAllowed;
        private bool isProjectLiveSyncEnabled;
        private bool isIonLiveSyncAllowed;
        private bool isIonLiveSyncEnabled;
        /// <summary>
        /// Stored and announced only; no tooltip or event depends on it.
        /// </summary>
        private string liveSyncTargetConfiguration;
        private string projectLiveSyncToolTip;
        private string ionLiveSyncToolTip;

        public DeviceViewModel(IMobileDevice mobileDevice)
        {
            this.mobileDevice = mobileDevice;
            this.projectLiveSyncToolTip = Resources.ProjectNotDeployed;
            // Set directly, without consulting SupportsIonUsbLiveSync; that check first happens
            // when an Ion flag changes.
            this.ionLiveSyncToolTip = Resources.IonNotInstalled;
        }

        public IMobileDevice MobileDevice
        {
            get
            {
                return this.mobileDevice;
            }
        }
        
        public string Identifier
        {
            get
            {
                return this.mobileDevice.Identifier;
            }
        }


        public string DisplayName
        {
            get
            {
                return this.mobileDevice.DisplayName;
            }
        }

        public DevicePlatform Platform
        {
            get
            {
                return this.mobileDevice.Platform;
            }
        }

        public string Vendor
        {
            get
            {
                return this.mobileDevice.Vendor;
            }
        }

        public Version Version
        {
            get
            {
                return this.mobileDevice.Version;
            }
        }

        public string Model
        {
            get
            {
                return this.mobileDevice.Model;
            }
        }

        public bool HasWebInspector
        {
            get
            {
                return this.mobileDevice.HasWebInspector;
            }
        }

        public IWebInspector WebInspector
        {
            get
            {
                return this.mobileDevice.WebInspector;
            }
        }

        public bool IsTablet
        {
            get
            {
                return this.mobileDevice.IsTablet;
            }
        }

        public bool IsEmulator
        {
            get { return this.mobileDevice.IsEmulator; }
        }

        public bool IsProjectLiveSyncAllowed
        {
            get
            {
                return this.isProjectLiveSyncAllowed;
            }

            set
            {
                // Equality guard keeps repeated assignments of the same value from raising
                // notifications or recomputing the tooltip.
                if (this.isProjectLiveSyncAllowed != value)
                {
                    this.isProjectLiveSyncAllowed = value;
                    this.RaisePropertyChanged("IsProjectLiveSyncAllowed");
                    // Changing Allowed refreshes the tooltip but does not raise
                    // ProjectLiveSyncChanged; only the enabled flag does.
                    this.UpdateProjectLiveSyncToolTip();
                }
            }
        }

        public bool IsProjectLiveSyncEnabled
        {
            get
            {
                return this.isProjectLiveSyncEnabled;
            }

            set
            {
                if (this.isProjectLiveSyncEnabled != value)
                {
                    this.isProjectLiveSyncEnabled = value;
                    this.RaisePropertyChanged("IsProjectLiveSyncEnabled");
                    // The event fires before the tooltip update, so a handler reading
                    // ProjectLiveSyncToolTip still sees the previous text.
                    this.RaiseProjectLiveSyncChanged();
                    this.UpdateProjectLiveSyncToolTip();
                }
            }
        }

        public bool IsIonLiveSyncAllowed
        {
            get
            {
                return this.isIonLiveSyncAllowed;
            }

            set
            {
                if (this.isIonLiveSyncAllowed != value)
                {
                    this.isIonLiveSyncAllowed = value;
                    this.RaisePropertyChanged("IsIonLiveSyncAllowed");
                    // Like the project case, this changes only the tooltip, and IonLiveSyncChanged
                    // is not raised.
                    this.UpdateIonLiveSyncToolTip();
                }
            }
        }

        public bool IsIonLiveSyncEnabled
        {
            get
            {
                return this.isIonLiveSyncEnabled;
            }

            set
            {
                if (this.isIonLiveSyncEnabled != value)
                {
                    this.isIonLiveSyncEnabled = value;
                    this.RaisePropertyChanged("IsIonLiveSyncEnabled");
                    // Same order as the project flag: notification, then event, then tooltip.
                    this.RaiseIonLiveSyncChanged();
                    this.UpdateIonLiveSyncToolTip();
                }
            }
        }

        public string LiveSyncTargetConfiguration
        {
            get
            {
                return liveSyncTargetConfiguration;
            }

            set
            {
                // String inequality compares values, so assigning an equal string, or null over
                // null, raises nothing.
                if (this.liveSyncTargetConfiguration != value)
                {
                    this.liveSyncTargetConfiguration = value;
                    this.RaisePropertyChanged("LiveSyncTargetConfiguration");
                }
            }
        }

        public string ProjectLiveSyncToolTip
        {
            get
            {
                return this.projectLiveSyncToolTip;
            }

            // Private so that only the update methods write it, keeping the text consistent with
            // the two flags.
            private set
            {
                if (this.projectLiveSyncToolTip != value)
                {
                    this.projectLiveSyncToolTip = value;
                    this.RaisePropertyChanged("ProjectLiveSyncToolTip");
                }
            }
        }

        public string IonLiveSyncToolTip
        {
            get
            {
                return this.ionLiveSyncToolTip;
            }

            private set
            {
                if (this.ionLiveSyncToolTip != value)
                {
                    this.ionLiveSyncToolTip = value;
                    this.RaisePropertyChanged("IonLiveSyncToolTip");
                }
            }
        }

        /// <summary>
        /// Raised with EventArgs.Empty only when IsProjectLiveSyncEnabled actually changes value.
        /// </summary>
        public event EventHandler ProjectLiveSyncChanged;

        public event EventHandler IonLiveSyncChanged;
        
        /// <summary>
        /// Example: Allowed true and Enabled false gives LiveSyncDisabled. With Allowed false, the
        /// result is ProjectNotDeployed whatever Enabled holds.
        /// </summary>
        private void UpdateProjectLiveSyncToolTip()
        {
            if (this.IsProjectLiveSyncAllowed)
            {
                if (this.IsProjectLiveSyncEnabled)
                {
                    this.ProjectLiveSyncToolTip = Resources.LiveSyncEnabled;
                }
                else
                {
                    this.ProjectLiveSyncToolTip = Resources.LiveSyncDisabled;
                }
            }
            else
            {
                this.ProjectLiveSyncToolTip = Resources.ProjectNotDeployed;
            }
        }

        /// <summary>
        /// Same two-level choice as the project tooltip, except that the not-allowed branch also
        /// depends on the device.
        /// </summary>
        private void UpdateIonLiveSyncToolTip()
        {
            if (this.IsIonLiveSyncAllowed)
            {
                if (this.IsIonLiveSyncEnabled)
                {
                    this.IonLiveSyncToolTip = Resources.LiveSyncEnabled;
                }
                else
                {
                    this.IonLiveSyncToolTip = Resources.LiveSyncDisabled;
                }
            }
            else
            {
                // When not allowed, devices that support Ion USB live sync get the not-installed
                // text, and the others get a platform-specific message.
                if (this.mobileDevice.SupportsIonUsbLiveSync)
                {
                    this.IonLiveSyncToolTip = Resources.IonNotInstalled;
                }
                else
                {
                    // Fills the format resource with the platform's display name, so the message
                    // names the device's platform.
                    this.IonLiveSyncToolTip = string.Format(Resources.IonUsbLiveSyncNotSupportedFormat, this.mobileDevice.Platform.GetDisplayName());
                }
            }
        }

        private void RaiseProjectLiveSyncChanged()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // snapshot even if the last subscriber detaches in between.
            var handler = this.ProjectLiveSyncChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseIonLiveSyncChanged()
        {
            // Same snapshot pattern for the Ion event; subscribers receive this view model as
            // sender.
            var handler = this.IonLiveSyncChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
