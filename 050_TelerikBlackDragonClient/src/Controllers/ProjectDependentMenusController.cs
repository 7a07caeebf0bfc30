using Microsoft.VisualStudio.Shell;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Identifiers;
using Telerik.BlackDragon.Client.Menus;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Controllers
{

  #region Controllers

  internal class ProjectDependentMenusController : IController, IPartImportsSatisfiedNotification
  {
    [Import]
    public ISelnoRex SelnoRex { get; set; }

    [ImportMany]
    public IEnumerable<IProjectDependentNameMenu> ProjectDependentNameMenus { get; set; }

    [Import]
    public ISolutionExplorerSelectionService SelectionService { get; set; }

    private readonly Dictionary<OleMenuCommand, IProjectDependentNameMenu> dymanicNameMenus =
      new Dictionary<OleMenuCommand, IProjectDependentNameMenu>();

    /// <summary>
    /// Called when this instance is constructed by the host.
    /// </summary>
    public void OnImportsSatisfied()
    {
      // Subscribed before the commands exist; the handler only walks the dictionary, so an early
      // event refreshes nothing.
      SelectionService.SelectionChanged += OnSelectionChanged;
      var commandService = SelnoRex.GetService<IMenuCommandService>();

      //Attach dinamic menu-commands
      foreach (var ProjectDependentNameMenu in ProjectDependentNameMenus)
      {
        //Attach command and its owner
        var commandId = new CommandID(WelmelinMenuIdentifiers.SelnoRexCommandSet, ProjectDependentNameMenu.MenuId);

        //Create OleMenuCommand without a command handler as it it being managed by the ProjectDependentMenu
        var command = new OleMenuCommand(null, commandId);
        // Each menu needs a distinct MenuId, since the command set is shared by every menu here.
        commandService.AddCommand(command);

        //Store for latter retrieval
        this.dymanicNameMenus.Add(command, ProjectDependentNameMenu);

        //Update caption
        SetCaption(command, ProjectDependentNameMenu);
      }
    }

    /// <summary>
    /// Captions depend on the selected project, so every registered menu is re-captioned on each
    /// selection change.
    /// </summary>
    private void OnSelectionChanged(object sender, System.EventArgs e)
    {
      //Refresh all menu captions
      foreach (var item in this.dymanicNameMenus)
      {
        this.SetCaption(item.Key, item.Value);
      }
    }

    /// <summary>
    /// A null project (nothing selected, or not an WelmelinProjectNode) falls back to
    /// DefaultCaption.
    /// </summary>
    private void SetCaption(OleMenuCommand command, IProjectDependentNameMenu menu)
    {
      var currentProject = SelectionService.CurrentProject<WelmelinProjectNode>();
      command.Text = currentProject != null ? menu.GetCaptionForProject(currentProject) : menu.DefaultCaption;
    }
  }

  #endregion
}
