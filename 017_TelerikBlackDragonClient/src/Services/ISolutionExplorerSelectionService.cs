/*
 * Reports the active projects, the selected projects and the selected items, plus an event raised
 * when the selection changes.
 */
using System;
using System.Collections.Generic;

using Microsoft.VisualStudioTools.Project;
using Microsoft.VisualStudioTools.Project.Automation;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ISolutionExplorerSelectionService
    {
        event EventHandler SelectionChanged;

        IEnumerable<CommonProjectNode> ActiveProjects { get; }
        IEnumerable<CommonProjectNode> SelectedProjects { get; }
        IEnumerable<OAProjectItem> SelectedProjectItems { get; }
    }
}
