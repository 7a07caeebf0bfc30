/*
 * Opens and hides the start page tool window and stores whether it opens at startup in the user
 * settings store. OnImportsSatisfied must run first, because it fetches the writable store that
 * ShowOnStartup reads and writes. Show and Hide raise their event synchronously, then post the
 * window work to the imported SynchronizationContext, so the window appears or closes later. Hide
 * acts on the frame that Show stored, so calling Hide before any Show raises BeforeHide but leaves
 * every window alone.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using Telerik.BlackDragon.Client.Extensions;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.StartPage.Views;
using Telerik.BlackDragon.Common.Helpers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.BlackDragon.Client.StartPage.Services
{
    [Export(typeof(IStartPageService))]
    public class StartPageService : IStartPageService, IPartImportsSatisfiedNotification
    {
        // Must begin with a "\"
        private const string AppBuilderStartPageSettingsPath = "\\StartPage\\AppBuilder";
        private const string AppBuilderStartPageShowOnStartup = "ShowOnStartup";
        /// <summary>
        /// Set by the work that Show posts; stays null until a window has been shown.
        /// </summary>
        private IVsWindowFrame toolWindowFrame;
        private IVsWritableSettingsStore userSettings;

        public event EventHandler BeforeShow;

        public event EventHandler BeforeHide;

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        [Import]
        public IToolWindowService ToolWindowService { get; set; }

        [Import]
        public IFeatureAvailabilityService FeatureAvailabilityService { get; set; }

        public bool ShowOnStartup
        {
            get
            {
                // Both must hold, and the feature gate is checked first, so the stored setting is
                // not read when the feature is unavailable.
                return this.FeatureAvailabilityService.IsFeatureAvailable("GettingStartedPage") && this.GetShowPageOnStartupSetting();
            }

            set
            {
                // When no store was obtained, the assignment is silently ignored.
                if (this.userSettings != null)
                {
                    // Ensures the collection exists before SetBool writes into it; true is stored
                    // as 1, false as 0.
                    this.EnsureStartPageUserSettingExists();
                    this.userSettings.SetBool(AppBuilderStartPageSettingsPath, AppBuilderStartPageShowOnStartup, value ? 1 : 0);
                }
            }
        }

        public void Show()
        {
            EventHelper.RaiseEvent(this, this.BeforeShow);

            this.SynchronizationContext.Post(() =>
            {
                var view = this.ToolWindowService.ShowToolWindow<StartPageToolWindow>();

                this.toolWindowFrame = (IVsWindowFrame)view.Frame;
                this.toolWindowFrame.SetMdiChildFrameMode();
            });
        }

        public void Hide()
        {
            EventHelper.RaiseEvent(this, this.BeforeHide);

            this.SynchronizationContext.Post(() =>
            {
                if (this.toolWindowFrame != null)
                {
                    this.toolWindowFrame.Hide();
                }
            });
        }

        public void OnImportsSatisfied()
        {
            var settingsManager = this.SelnoRex.GetService<IVsSettingsManager, SVsSettingsManager>();

            // Any status other than S_OK is treated as a failure and aborts the import with an
            // exception.
            var status = settingsManager.GetWritableSettingsStore((uint)__VsSettingsScope.SettingsScope_UserSettings, out this.userSettings);
            if (status != VSConstants.S_OK)
            {
                throw new Exception("Could not get a reference to the writable settings store.");
            }
        }

        private void EnsureStartPageUserSettingExists()
        {
            int doesCollectionExist;
            this.userSettings.CollectionExists(AppBuilderStartPageSettingsPath, out doesCollectionExist);

            if (doesCollectionExist == 0)
            {
                this.userSettings.CreateCollection(AppBuilderStartPageSettingsPath);
            }
        }

        private bool GetShowPageOnStartupSetting()
        {
            // Defaults to 1 (show), both when the store is missing and, through the default
            // argument, when the value has never been written.
            int showPageOnStartupSettingValue = 1;
            if (this.userSettings != null)
            {
                this.userSettings.GetBoolOrDefault(AppBuilderStartPageSettingsPath, AppBuilderStartPageShowOnStartup, 1, out showPageOnStartupSettingValue);
            }

            var showPageOnStartupSetting = showPageOnStartupSettingValue != 0;
            return showPageOnStartupSetting;
        }
    }
}
