/*
 * Exports an IWP8PublishWarningProvider whose shared warning logic lives in
 * WP8PublishWarningProviderBase. This subclass only supplies project metadata, and it gets that
 * metadata by asking the Solution Explorer selection service each time.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Documentation;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.WP8
{
    [Export(typeof(IWP8PublishWarningProvider))]
    public class WP8PublishWarningProvider : WP8PublishWarningProviderBase
    {
        private readonly ISolutionExplorerSelectionService solutionService;

        /// <summary>
        /// MEF calls this constructor, passing the documentation links service on to the base class
        /// and keeping the selection service for later metadata lookups.
        /// </summary>
        [ImportingConstructor]
        public WP8PublishWarningProvider(IDocumentationLinksService documentationLinksService,
            ISolutionExplorerSelectionService solutionService)
            : base(documentationLinksService)
        {
            this.solutionService = solutionService;
        }

        /// <summary>
        /// Supplies the metadata of the Welmelin project currently selected in Solution Explorer.
        /// </summary>
        protected override IProjectMetadata GetCurrentProjectMetadata()
        {
            // The project is looked up on every call and never cached, so the metadata follows the
            // current selection. When no project of this type is found, the null-conditional
            // returns null metadata instead of throwing.
            var currentProject = this.solutionService.CurrentProject<WelmelinProjectNode>();

            return currentProject?.Metadata;
        }
    }
}
