// Stand-in for the project-system base's automation object of a project item
// (Microsoft.VisualStudioTools.Project.Automation.OAProjectItem): what Solution Explorer hands out as a selected
// item's Object. No member of it is called here.
namespace Microsoft.VisualStudioTools.Project.Automation
{
    public class OAProjectItem
    {
    }
}
