/*
 * Runs a cloud build for a project and downloads its results as MSBuild output items. The
 * "Name:Value" strings in BuildProperties are parsed into a dictionary and sent with the project
 * identity to BuildService. The result must be successful and must contain every platform named in
 * the Platform value. Each download handler that accepts the result fetches files into a local
 * folder derived from ProjectDir, OutputPath and BuildConfiguration, and all downloads are awaited
 * together. The finished downloads become BuildResultByPlatform items, one per platform result,
 * carrying the format and both package paths as metadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Telerik.BlackDragon.Client.Build.Services;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
namespace Telerik.BlackDragon.Client.Build
{
    using System.ComponentModel.Composition;

    public sealed class CloudBuild : CloudTaskBase
    {
        /// <summary>
        /// Metadata name under which each output item carries the escaped server-side package path.
        /// </summary>
        public const string RemotePackagePath = "RemotePackagePath";

        /// <summary>
        /// Metadata name under which each output item carries the escaped path of the downloaded
        /// file.
        /// </summary>
        public const string LocalOutputPath = "LocalOutputPath";

        /// <summary>
        /// Stays null until a successful run has finished all downloads, so a failed build exposes
        /// no items.
        /// </summary>
        private ITaskItem[] buildResultByPlatform;

		public CloudBuild()
		{
		}
		
        /// <summary>
        /// Every handler is asked CanHandle on the build result; several may accept it, and the
        /// downloads of all accepting handlers run.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<IBuildResultDownloadHandler> BuildResultDownloadHandlers { get; set; }

        [Required]
        public ITaskItem[] BuildProperties { get; set; }

        [Required]
        public string ProjectName { get; set; }

        [Required]
        public string ProjectGuid { get; set; }

        public string ApplicationId { get; set; }

        [Required]
        public string ProjectDir { get; set; }

        [Required]
        public string OutputPath { get; set; }

        [Required]
        public string BuildConfiguration { get; set; }

        [Output]
        public ITaskItem[] BuildResultByPlatform
        {
            get 
            {
                return this.buildResultByPlatform;
            }
        }

        protected override bool ExecuteAfterCheckingIdentity()
        {
            var pairs = this.BuildProperties.Select(i => i.ItemSpec).ToArray();
            var buildProperties = ParsePairs(pairs);

            var buildService = new BuildService(HttpServiceContext, Logger);

            var projectInfo = ProjectInfoCreator.FromProjectName(ProjectName, ProjectGuid, ApplicationId);

            var buildResultData = buildService.BuildProjectAsync(projectInfo, buildProperties).Result;

            // A missing Platform pair throws KeyNotFoundException, which the base ExecuteCore logs
            // as a failed build. For example, "Android,iOS" splits into two platform names.
            var requestedPlatforms = buildProperties["Platform"].Split(new[] { ',' });

            if (buildResultData.IsBuildSuccessful() && buildResultData.EnsureContainsRequestedPlatforms(requestedPlatforms))
            {
                var relativeOutputPath = GetRelativeOutputPath();
                var localOutputDirectory = GetFullPath(this.ProjectDir, relativeOutputPath);
                // SelectMany is lazy, so ConfigureLogger and DownloadAsync run only when WhenAll
                // enumerates the sequence inside the try block below, and their exceptions are
                // caught there.
                var downloadTasks = this.BuildResultDownloadHandlers
                                    .Where(handler => handler.CanHandle(buildResultData))
                                    .SelectMany(handler =>
                                    {
                                        handler.ConfigureLogger(Logger);
                                        return handler.DownloadAsync(projectInfo, localOutputDirectory, buildResultData);
                                    });

                try
                {
                    // Blocking on Result wraps task failures in AggregateException; its messages
                    // are logged together and the task reports failure.
                    var results = System.Threading.Tasks.Task.WhenAll(downloadTasks).Result;

                    this.buildResultByPlatform = CreateBuildResultByPlatform(results).ToArray();
                }
                catch (AggregateException e)
                {
                    Logger.LogException(e.GetExceptionMessages());

                    return false;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex.Message);

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps only the download results whose BuildItem is a build-result disposition, and turns
        /// each into a task item whose ItemSpec is its Platform value. Both paths pass through
        /// ProjectCollection.Escape, so characters MSBuild treats specially, such as % or ;,
        /// survive as metadata text.
        /// </summary>
        private IEnumerable<ITaskItem> CreateBuildResultByPlatform(IEnumerable<BuildDownloadResult> buildDownloadResult)
        {
            return buildDownloadResult
                        .Where(downloadResult => downloadResult.BuildItem.IsDispositionBuildResult())
                        .Select(downloadResult =>
                                {
                                    var buildDownloadData = downloadResult.BuildItem;
                                    var platformId = buildDownloadData.GetValueOrDefault("Platform");

                                    return new TaskItem(
                                        platformId,
                                        new Dictionary<string,string>
                                        {
                                            { "Format", buildDownloadData.GetValueOrDefault("Format")  },
                                            { RemotePackagePath, ProjectCollection.Escape(buildDownloadData.GetValueOrDefault("FullPath")) },
                                            { LocalOutputPath, ProjectCollection.Escape(downloadResult.LocalPath)}
                                        });
                                });
        }

        /// <summary>
        /// Builds the configuration-specific output folder. If OutputPath ends in a known
        /// configuration name, that segment is replaced; otherwise BuildConfiguration is appended.
        /// With BuildConfiguration "Release", "bin\Debug\" is trimmed to "bin\Debug" and its parent
        /// "bin" becomes "bin\Release", provided Debug is among the known names. "bin\out" becomes
        /// "bin\out\Release".
        /// </summary>
        private string GetRelativeOutputPath() 
        {
            var outputPath = this.OutputPath;
            var directoryInfo = new DirectoryInfo(outputPath);
            
            // DirectoryInfo.Name gives the last segment even when the path ends in a separator,
            // and the match ignores case.
            if (BuildConfigurationConstants.Configurations.Contains(directoryInfo.Name, StringComparer.OrdinalIgnoreCase))
            {
                outputPath = Path.Combine(
                               Path.GetDirectoryName(outputPath.TrimEnd(Path.DirectorySeparatorChar)),
                               BuildConfiguration);
            }
            else
            {
                outputPath = Path.Combine(outputPath, BuildConfiguration);
            }

            return outputPath;
        }

        /// <summary>
        /// Splits each string at its first colon and trims both sides. "Platform: Android,iOS"
        /// gives key Platform and value "Android,iOS". "a:" and ":b" are skipped because the colon
        /// sits at an end, and " :b" is skipped because its trimmed key is empty. A repeated key
        /// makes Add throw ArgumentException.
        /// </summary>
        private static IDictionary<string, string> ParsePairs(IEnumerable<string> pairs) 
        {
            var ret = new Dictionary<string,string>();

            foreach (string s in pairs)
            {
                int index = s.IndexOf(':');
                if (index > 0 && index < s.Length - 1)
                {
                    var key = s.Remove(index).Trim();
                    var val = s.Substring(index + 1).Trim();
                    if (key.Length > 0 && val.Length > 0)
                    {
                        ret.Add(key, val);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Relative paths are resolved against basePath; rooted paths are returned unchanged.
        /// </summary>
        private static string GetFullPath(string basePath, string potentialRelPath) 
        {
            if (!Path.IsPathRooted(potentialRelPath))
            {
                return Path.Combine(basePath, potentialRelPath);
            }

            return potentialRelPath;
        }
    }
}
