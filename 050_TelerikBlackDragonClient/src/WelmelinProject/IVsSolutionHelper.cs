/*
 * Builds a solution from an AppBuilder archive stream, renaming the project by default, and
 * reports the default projects location.
 */
using System.IO;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public interface IVsSolutionHelper
    {
        void DownloadAppBuilderArchiveAndCreateSolution(Stream archiveStream, string location, string projectName, bool renameProject = true);

        string GetProjectsDefaultLocation();
    }
}
