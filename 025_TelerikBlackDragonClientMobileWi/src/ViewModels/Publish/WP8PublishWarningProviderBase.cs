using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Documentation;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Extensions;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Properties;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish
{
    /// <summary>
    /// Represents the WP8 warning provider.
    /// </summary>
    public abstract class WP8PublishWarningProviderBase : IWP8PublishWarningProvider
    {
        /// <summary>
        /// Keyed by wizard item identifier. Each entry holds the message and documentation link
        /// shown for that item.
        /// </summary>
        private readonly Dictionary<string, WarningViewModel> warnings;

        /// <summary>
        /// Initializes a new instance of the <see cref="WP8PublishWarningProviderBase"/> class with the specified <see cref="IDocumentationLinksService"/> instance.
        /// </summary>
        /// <param name="documentationLinksService">The instance implementing the <see cref="IDocumentationLinksService"/> interface.</param>
        [ImportingConstructor]
        public WP8PublishWarningProviderBase(IDocumentationLinksService documentationLinksService)
        {
            // The warnings and their links are built once per provider. The keys must match the
            // identifiers the view models pass to GetWarnings.
            this.warnings = new Dictionary<string, WarningViewModel>()
            {
                {
                    "BuildWizardWP8Item",
                    new WarningViewModel(Resources.WP81PublishWarningMessage,
                        documentationLinksService.GetLink("/cordova/publishing-your-app/distribute-production/publish-wp8")
                    )
                },
                {
                    "WP8TamPublishSubItem",
                    new WarningViewModel(Resources.WP81PublishTamWarningMessage, documentationLinksService.GetLink("/cordova/publishing-your-app/publish-appmanager"))
                }
            };
        }

        /// <summary>
        /// Returns associated page identifier and associated <see cref="WarningViewModel"/> based on associated project properties.
        /// </summary>
        /// <param name="page">The page identifier that should be used to filter the results.</param>
        public IEnumerable<WarningViewModel> GetWarnings(string page)
        {
            // This is an iterator, so the project metadata is read when the sequence is
            // enumerated, not when GetWarnings is called.
            var projectMetadata = this.GetCurrentProjectMetadata();
            // With no current project, the sequence is empty.
            if (projectMetadata != null)
            {
                var sdkVersion = projectMetadata.GetSdkVersion();

                // A warning appears only for SDK versions at or above WPVersion81 and known pages.
                // The ContainsKey check keeps a null from being yielded for an unknown page.
                if (sdkVersion >= WPConstants.WPVersion81 && this.warnings.ContainsKey(page))
                {
                    var warning = this.warnings.GetValueOrDefault(page);
                    yield return warning;
                }
            }
        }

        /// <summary>
        /// Returns the associated <see cref="IProjectMetadata"/>.
        /// </summary>
        protected abstract IProjectMetadata GetCurrentProjectMetadata();
    }
}
