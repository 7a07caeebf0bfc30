/*
 * Read-only display view of one dependency: version, validity, update availability, identity and
 * descriptive fields, plus variables, which are the only settable member.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public interface IDependencyViewModel
	{
		string Version { get; }
		bool IsValid { get; }
		bool HasUpdate { get; }
		string Name { get; }
		string Identifier { get; }
		string Description { get; }
		string Url { get; }
		bool HasVariables { get; }
		IEnumerable<VariableViewModel> Variables { get; set; }
	}
}
