using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// An iOS skin: from iOS 7 on the status bar is transparent, before it the legacy bar shows, black
    /// when the project asks for a black status bar style.
    /// </summary>
    public abstract class IOsSimulatorDeviceDefinitionBase : SimulatorDeviceDefinitionBase
    {
        protected IOsSimulatorDeviceDefinitionBase(SimulatorDeviceDefinitionData deviceDefinitionData, SimulatorConfiguration configuration)
            : base(deviceDefinitionData)
        {
            this.Configuration = configuration;
        }

        protected SimulatorConfiguration Configuration { get; private set; }

        /// <summary>
        /// The status bar style read when the bar is asked for, so a changed configuration applies.
        /// </summary>
        protected bool IsBlackStatusBar
        {
            get
            {
                var style = this.Configuration.StatusBarStyle;
                return style == iOSStatusBarStyle.BlackOpaque || style == iOSStatusBarStyle.BlackTranslucent;
            }
        }

        public override StatusBarInfo StatusBar
        {
            get
            {
                var version = this.OsInfo.Version;
                if (version != null && version >= VersionConstants.TransparentStatusBarVersion)
                {
                    return this.GetTransparentStatusBar();
                }

                return this.GetLegacyStatusBar();
            }
        }

        protected abstract StatusBarInfo GetLegacyStatusBar();

        protected abstract StatusBarInfo GetTransparentStatusBar();
    }
}
