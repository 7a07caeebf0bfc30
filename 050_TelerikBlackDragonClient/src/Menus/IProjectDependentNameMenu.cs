/*
 * InheritedExport MEF-exports each implementation under this contract, which supplies a menu id, a
 * default caption and a caption for a given project.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.WelmelinProject;

namespace Telerik.BlackDragon.Client.Menus
{
    [InheritedExport]
    public interface IProjectDependentNameMenu
    {
        int MenuId { get; }

        string DefaultCaption { get; }

        string GetCaptionForProject(WelmelinProjectNode project);
    }
}
