namespace Telerik.BlackDragon.Client.StartPage.ViewModels
{
    /// <summary>
    /// Ids of the menu commands that the start page reads or runs through IMenuCommandSource.
    /// </summary>
    public enum MenuCommand
    {
        /// <summary>
        /// TutorialsCommand.
        /// </summary>
        ShowTutorials = 342
    }
}
