namespace Telerik.BlackDragon.Client.CloudProjects.Views
{
    /// <summary>
    /// Marks the views exported as tabs of the link-project-to-cloud-app dialog.
    /// </summary>
    public interface ICloudAppsTabView
    {
    }
}
