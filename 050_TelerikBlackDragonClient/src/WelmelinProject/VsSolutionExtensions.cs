using System;
using System.IO;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public static class VsSolutionExtensions
    {
        public static void CloseSolution(this IVsSolution solution)
        {
            Argument.MustNotBeNull(solution, "solution");

            ErrorHandler.ThrowOnFailure(solution.CloseSolutionElement(0x1, null, 0));
        }

        public static bool HasOpenedSolution(this IVsSolution solution)
        {
            object isSolutionOpen;
            // Any failing HRESULT counts as no open solution, not as an error.
            return solution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out isSolutionOpen) == VSConstants.S_OK
                   && (bool)isSolutionOpen;
        }

        public static void SaveSolution(this IVsSolution solution)
        {
            Argument.MustNotBeNull(solution, "solution");

            // Writes the solution only if it has unsaved changes.
            ErrorHandler.ThrowOnFailure(solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, null, 0));
        }

        /// <summary>
        /// Returns the given name unless a folder with that name already exists under the directory
        /// or the solution service is null. Then VS proposes the next free name. If that call
        /// fails, the original name comes back.
        /// </summary>
        public static string SuggestNameIfExists(this IVsSolution solution, string projectName, string projectDirectory)
        {
            if (solution != null && solution.ProjectExists(projectDirectory, projectName))
            {
                string newName = null;
                var result = solution.GenerateNextDefaultProjectName(projectName, projectDirectory, out newName);

                if (ErrorHandler.Succeeded(result))
                {
                    return newName;
                }
            }

            return projectName;
        }

        public static void OpenProject(this IVsSolution solution, string projectFilePath)
        {
            Argument.MustNotBeNull(solution, "solution");
            Argument.MustNotBeNullOrEmpty(projectFilePath, "projectFilePath");

            var emptyGuid = Guid.Empty;

            IntPtr returnValue;
            solution.CreateProject(ref emptyGuid, projectFilePath, null, null, (uint)__VSCREATEPROJFLAGS.CPF_OPENFILE, ref emptyGuid, out returnValue);
        }

        public static void CreateSolution(this IVsSolution solution, IFileSystemHelper fileSystemHelper, string location, string solutionName)
        {
            Argument.MustNotBeNull(solution, "solution");
            Argument.MustNotBeNullOrEmpty(location, "location");
            Argument.MustNotBeNullOrEmpty(solutionName, "solutionName");

            // The solution folder is location\solutionName and is created if missing.
            var solutionDirectory = Path.Combine(location, solutionName);
            fileSystemHelper.EnsureDirectoryExists(solutionDirectory);

            solution.CreateSolution(solutionDirectory, solutionName, (uint)(__VSCREATESOLUTIONFLAGS.CSF_SILENT | __VSCREATESOLUTIONFLAGS.CSF_OVERWRITE));

            // NOTE: IVsSolution exposes the raw dte files for creation. Those don't save the current project and subsequent save/load ops fail.
            // This SaveSolutionElement resolves the issue and the solution is created successfully.
            solution.SaveSolutionElement(0x20, null, 0);

            // NOTE: If we use solution.CreateSolution(Directory.Name, Solution.Name, (uint)__VSCREATESOLUTIONFLAGS.CSF_SILENT) then the solution is created
            // and the project is opened but it is never saved on disk. The reason for this is where there are two separate calls creating and opening a solution.
            // GetSolutionInfo is needed in order to have a coherent way of persisting the solution on disk and opening the file in visual studio.
            string solutionFullPath;
            string solutionDirPath;
            string solutionOpts;
            solution.GetSolutionInfo(out solutionFullPath, out solutionDirPath, out solutionOpts);
            solution.OpenSolutionFile((uint)__VSSLNOPENOPTIONS.SLNOPENOPT_Silent, solutionDirPath);
        }

        public static bool ProjectExists(this IVsSolution solution, string projectDirectory, string projectName)
        {
            // Only the existence of the folder is checked, not whether it holds a project.
            string projectLocation = Path.Combine(projectDirectory, projectName);
            return Directory.Exists(projectLocation);
        }
    }

}
