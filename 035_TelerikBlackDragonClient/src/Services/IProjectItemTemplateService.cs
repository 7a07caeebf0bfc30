/*
 * Declares template expansion: given template data, a project and a project-relative path, it
 * asynchronously returns the project items produced.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
	public interface IProjectItemTemplateService
	{
		Task<IEnumerable<IProjectItem>> ExpandProjectItemAsync(ItemTemplateExpansionData itemTemplate, IProject project, string projectRelativePath);
	}
}
