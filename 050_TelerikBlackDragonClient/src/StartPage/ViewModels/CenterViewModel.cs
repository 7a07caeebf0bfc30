/*
 * Lists the ProjectFramework values as selectable items and shows documentation links filtered to
 * the selected framework. After imports are satisfied, the links are fetched once as JSON through
 * IGettingStartedService and deserialized into a private cache. Each selection change rebuilds
 * DocumentationActionLinks from that cache without another fetch. Until the fetch completes, or if
 * it returns empty, the link list stays empty.
 */
namespace Telerik.BlackDragon.Client.StartPage.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Client.StartPage.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    
    /// <summary>
    /// Represents the View Model for the center part of the start page.
    /// Provides named values for the available mobile app frameworks.
    /// </summary>
    [Export]
    public class CenterViewModel : ItemSelectionViewModel<EnumValueViewModel<ProjectFramework>>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Full deserialized list for all frameworks; filtering by framework happens in
        /// GetDocumentationActionLinks.
        /// </summary>
        private IEnumerable<DocumentationLink> cachedDocumentationLinks;

        private IEnumerable<ActionLink> documentationActionLinks;

        public IEnumerable<ActionLink> DocumentationActionLinks
        {
            get
            {
                return this.documentationActionLinks;
            }

            set
            {
                // Compared by reference, so assigning a freshly built array always raises the
                // change notification.
                if (this.documentationActionLinks != value)
                {
                    this.documentationActionLinks = value;
                    this.RaisePropertyChanged("DocumentationActionLinks");
                }
            }
        }

        [Import]
        public IGettingStartedService GettingStartedService { get; set; }

        public CenterViewModel()
        {
            this.cachedDocumentationLinks = Enumerable.Empty<DocumentationLink>();
            this.documentationActionLinks = Enumerable.Empty<ActionLink>();

            this.LoadItems(EnumValueViewModel.FromType<ProjectFramework>());
            this.SelectedItemChanged += this.OnSelectedFrameworkChanged;
        }

        public void OnImportsSatisfied()
        {
            // The task is not awaited, so composition finishes before the links arrive;
            // DocumentationActionLinks is set later, when the download completes.
            this.UpdateDocumentationLinksFromServerAsync();
        }

        private void OpenInBrowser(string documentationLink)
        {
            Uri documentationUri;
            // Only absolute http or https URIs are opened; anything else, such as a relative path
            // or a file URI, is ignored without error.
            if (Uri.TryCreate(documentationLink, UriKind.Absolute, out documentationUri) &&
                (documentationUri.Scheme == Uri.UriSchemeHttp || documentationUri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(documentationUri.AbsoluteUri);
            }
        }

        private async Task UpdateDocumentationLinksFromServerAsync()
        {
            var documentationLinksJson = await this.GettingStartedService.GetDocumentationLinksJson();

            // An empty result leaves the previous cache and links unchanged.
            if (!string.IsNullOrEmpty(documentationLinksJson))
            {
                this.cachedDocumentationLinks = JsonConvert.DeserializeObject<IEnumerable<DocumentationLink>>(documentationLinksJson);
                this.DocumentationActionLinks = this.GetDocumentationActionLinks();
            }
        }

        private IEnumerable<ActionLink> GetDocumentationActionLinks()
        {
            // Keeps entries whose Framework string equals the selected item's ToString text
            // exactly, with case counted. Tag holds the URL, and the command wraps OpenInBrowser,
            // which expects that URL as its string parameter. ToArray evaluates the filter once
            // instead of on every enumeration.
            IEnumerable<ActionLink> links = this.cachedDocumentationLinks
                .Where(link => link.Framework == this.SelectedItem.ToString())
                .Select(item => new ActionLink
                {
                    Name = item.Title,
                    Tag = item.Link,
                    Value = new DelegateCommand<string>(this.OpenInBrowser)
                })
                .ToArray();

            return links;
        }

        private void OnSelectedFrameworkChanged(object sender, EventArgs e)
        {
            this.DocumentationActionLinks = this.GetDocumentationActionLinks();
        }

        private class DocumentationLink
        {
            public string Title { get; set; }

            public string Link { get; set; }

            public string Framework { get; set; }
        }
    }
}
