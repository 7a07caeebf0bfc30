/*
 * Builds one sidebar link per available tutorial, computed once in the importing constructor; this
 * class never rebuilds the list afterwards.
 */
namespace Telerik.BlackDragon.Client.StartPage.ViewModels.Sidebar
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.Tutorials.Services;
    using Telerik.BlackDragon.Client.UI.Commands;

    [Export]
    public class SidebarTutorialsViewModel : NotificationObject
    {
        private readonly IMenuCommandSource menuCommandSource;
        private readonly ITutorialsService tutorialsService;
        private IEnumerable<ActionLink> links;

        public IEnumerable<ActionLink> Links
        {
            get
            {
                return this.links;
            }

            private set
            {
                if (this.links != value)
                {
                    this.links = value;
                    this.RaisePropertyChanged("Links");
                }
            }
        }

        [ImportingConstructor]
        public SidebarTutorialsViewModel(IMenuCommandSource menuCommandSource, ITutorialsService tutorialsService)
        {
            this.menuCommandSource = menuCommandSource;
            this.tutorialsService = tutorialsService;
            // ToArray runs the iterator immediately, so all links and commands are created here
            // and not on each enumeration by the view.
            this.Links = this.GetLinks().ToArray();
        }

        private IEnumerable<ActionLink> GetLinks()
        {
            var nextTutorialIndex = 0;
            foreach (var tutorial in this.tutorialsService.AvailableTutorials)
            {
                // Copied into a local for each iteration so that each lambda captures its own
                // position: the first tutorial opens index 0, the second index 1, and so on.
                var tutorialIndex = nextTutorialIndex++;
                yield return new ActionLink()
                {
                    Name = tutorial,
                    Value = new DelegateCommand(() =>
                    {
                        // Runs the ShowTutorials menu command first, then opens the chosen
                        // tutorial; the returned task is not awaited.
                        this.menuCommandSource.ExecuteCommand((int)MenuCommand.ShowTutorials);
                        this.tutorialsService.OpenTutorialAsync(tutorialIndex);
                    })
                };
            }
        }
    }
}
