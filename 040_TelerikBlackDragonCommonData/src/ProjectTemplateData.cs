/*
 * Adds CanCreateProject. Its ProjectSubType hides the base property of the same name.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public class ProjectTemplateData : TemplateData
    {
        public bool CanCreateProject { get; set; }
        public string ProjectSubType { get; set; }
    }
}
