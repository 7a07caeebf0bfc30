/*
 * Returns a project file name and a generated string for a project home.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject.ProjectGeneration
{
    public interface IProjFileGenerator
    {
        string GetProjFileName(string projectHome);

        string Generate(string projectHome);
    }
}
