/*
 * Binds the start page's startup checkbox and the visibility of its tutorials section to the
 * underlying services.
 */
namespace Telerik.BlackDragon.Client.StartPage.ViewModels
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.StartPage.Services;
    using Telerik.BlackDragon.Client.Tutorials.Services;

    [Export]
    public class StartPageViewModel : NotificationObject
    {
        [Import]
        public IStartPageService StartPageService { get; set; }        

        [Import]        
        public IMenuCommandSource MenuCommandSource { get; set; }

        [Import]
        public ITutorialsService TutorialsService { get; set; }                        

        public bool ShowOnStartup 
        {
            get
            {
                return this.StartPageService.ShowOnStartup;
            }

            set
            {
                // Compares against the service's current value, which includes the feature check.
                // So while the feature is unavailable, setting true writes the setting and raises
                // the notification every time, yet the getter still returns false.
                if (this.StartPageService.ShowOnStartup != value)
                {
                    this.StartPageService.ShowOnStartup = value;
                    this.RaisePropertyChanged("ShowOnStartup");
                }
            }
        }

        public bool ShowTutorials
        {
            get
            {
                // True only when the ShowTutorials command can execute and at least one tutorial
                // exists; computed on each read, and nothing here raises a change notification for
                // it.
                return this.MenuCommandSource.GetCommandCanExecute((int)MenuCommand.ShowTutorials) && this.TutorialsService.AvailableTutorials.Any();
            }
        }
    }
}
