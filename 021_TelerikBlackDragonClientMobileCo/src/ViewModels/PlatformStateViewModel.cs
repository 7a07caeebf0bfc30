/*
 * Tracks, for one device platform, whether the project's framework supports it and whether it is
 * activated, and offers a command to activate it. Both flags are recomputed from the project at
 * construction and after activation completes. They are also recomputed after a framework
 * migration event, which arrives through a weak event registration and is posted to the captured
 * synchronization context before re-evaluation. The activate command can execute only while the
 * platform is supported by the framework.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Telerik.BlackDragon.Client.Mobile.Core.WeakEvents;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Client.UI.WeakEvents;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.MobileService;    
    using System.Linq;
    using System;

    public class PlatformStateViewModel : ViewModelBase, IPlatformStateViewModel, System.Windows.IWeakEventListener
    {
        private bool isPlatformActivated;
        private bool isSupportedByFramework;
        private readonly SynchronizationContext synchronizationContext;
        private readonly DelegateCommand activatePlatformCommand;
        private readonly IProjectContext projectContext;
        private readonly DevicePlatform platform;

        public DevicePlatform Platform
        {
            get
            {
                return this.platform;
            }
        }

        public bool IsPlatformActivated
        {
            get
            {
                return this.isPlatformActivated;
            }
            set
            {
                if (this.isPlatformActivated != value)
                {
                    this.isPlatformActivated = value;
                    this.RaisePropertyChanged(() => IsPlatformActivated);
                }
            }
        }

        public bool IsSupportedByFramework
        {
            get
            {
                return this.isSupportedByFramework;
            }
            set
            {
                if (this.isSupportedByFramework != value)
                {
                    this.isSupportedByFramework = value;
                    // CanActivatePlatform reads this flag, so the command is told to re-query its
                    // enabled state whenever the flag changes.
                    this.activatePlatformCommand.RaiseCanExecuteChanged();
                    this.RaisePropertyChanged(() => IsSupportedByFramework);
                }
            }
        }

        public ICommand ActivatePlatformCommand
        {
            get
            {
                return this.activatePlatformCommand;
            }
        }

        public PlatformStateViewModel(DevicePlatform platform, IProjectContext projectContext, SynchronizationContext synchronizationContext)
        {
            this.platform = platform;
            this.projectContext = projectContext;
            this.synchronizationContext = synchronizationContext;

            this.activatePlatformCommand = new DelegateCommand(async () => await this.ActivatePlatformAsync(), this.CanActivatePlatform);

            // The flags are computed once here, so they hold valid values before any migration
            // event arrives.
            this.EvaluateProperties();

            // Registers this object as a listener for framework migrations of the project;
            // ReceiveWeakEvent handles the delivery.
            WeakEventManager<FrameworkMigratedWeakEventManager, IWelmelinProject, EventArgs<MigrationResult>>.AddListener(this.projectContext.Project, this);
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Returns true only for the migration manager, reporting the event as handled; any
            // other manager type is reported as unhandled.
            if (managerType == typeof(FrameworkMigratedWeakEventManager))
            {
                this.OnProjectMigrated();
                return true;
            }

            return false;
        }

        private void OnProjectMigrated()
        {
            // Post queues the re-evaluation on the captured context and returns at once, so the
            // flag setters and their change notifications run there rather than on the thread that
            // raised the migration event.
            this.synchronizationContext.Post(
                    () =>
                    {
                        this.EvaluateProperties();
                    });
        }

        private void EvaluateProperties()
        {
            var frameworkSupportedPlatforms = this.projectContext.Project.GetSupportedPlatforms();
            var activatedPlatforms = this.projectContext.Project.GetActivatedPlatforms();

            // Each flag is a membership test on the project's lists; a platform can be supported
            // without being activated.
            this.IsSupportedByFramework = frameworkSupportedPlatforms.Contains(this.platform);
            this.IsPlatformActivated = activatedPlatforms.Contains(this.platform);
        }

        private async Task ActivatePlatformAsync()
        {
            await this.projectContext.Project.ActivatePlatformAsync(this.platform);

            // Re-reads both flags after the project call completes, so the view reflects the
            // activation.
            this.EvaluateProperties();
        }

        private bool CanActivatePlatform()
        {
            return this.IsSupportedByFramework;
        }
    }
}
