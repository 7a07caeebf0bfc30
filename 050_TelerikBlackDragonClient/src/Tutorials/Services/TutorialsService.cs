/*
 * Reads the tutorial titles from a JSON file under the tutorials web resources path, and opens a
 * tutorial by running a script in the tutorials web view. The title list is built once, on first
 * access to AvailableTutorials, and then reused. The web view comes from the base class's
 * GetWebViewAsync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Tutorials.Services
{
    [Export(typeof(ITutorialsService))]
    public class TutorialsService : TutorialsServiceBase, ITutorialsService
    {
        /// <summary>
        /// Deferred so the JSON file is read only when AvailableTutorials is first read; an
        /// exception from that read is cached by Lazy and rethrown on later reads.
        /// </summary>
        private readonly Lazy<IEnumerable<string>> availableTutorials;

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        public IEnumerable<string> AvailableTutorials
        {
            get { return this.availableTutorials.Value; }
        }

        public TutorialsService()
        {
            this.availableTutorials = new Lazy<IEnumerable<string>>(() => this.GetAvailableTutorials());
        }

        public async Task OpenTutorialAsync(int tutorialIndex)
        {
            // The doubled braces are literal JavaScript braces. For index 2, a ready page runs
            // openTutorialByIndex(2); otherwise 2 is stored on
            // window.app.openTutorialIndexOnStart, and window.app is created if it is absent.
            string script = $"(function (app) {{ if(app.ready) {{ app.tutorials.openTutorialByIndex({tutorialIndex}); }} else {{ app.openTutorialIndexOnStart = {tutorialIndex}; }} }})(window.app = window.app || {{}})";
            var webView = await this.GetWebViewAsync();
            webView.ExecuteScript(script);
        }

        private IEnumerable<string> GetAvailableTutorials()
        {
            var tutorialTitles = new List<string>();

            string tutorialsJson = this.FileSystemHelper.ReadFileAsText(Path.Combine(this.TutorialsWebResourcesBasePath, "content\\tutorials.json"));
            // Each entry also has a cordova field, but only the titles are kept, in file order.
            var tutorials = JsonConvert.DeserializeAnonymousType(tutorialsJson, new[] { new { title = string.Empty, cordova = string.Empty } });
            foreach (var tutorial in tutorials)
            {
                tutorialTitles.Add(tutorial.title);
            }

            return tutorialTitles;
        }
    }
}
