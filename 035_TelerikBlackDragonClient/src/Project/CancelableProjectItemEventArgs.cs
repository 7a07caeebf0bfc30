/*
 * Project item event data with a Cancel flag that handlers can set; it starts false.
 */
namespace Telerik.BlackDragon.Client.Project
{
    public class CancelableProjectItemEventArgs : ProjectItemEventArgs
    {
        public CancelableProjectItemEventArgs(IProject project, IProjectItem projectItem)
            : base(project, projectItem)
        {
            
        }

        public bool Cancel { get; set; }
    }
}
