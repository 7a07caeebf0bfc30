/*
 * Lists the signed-in tenant's cloud applications, downloads a cloud app into a new local
 * solution, and publishes a local project as a new or existing cloud app. Downloading and
 * publishing both ask the clone service for a git URL first; if one exists, a dialog must be
 * confirmed before anything else happens. Publishing resolves a template from the project type
 * GUID, creates or enables the app, zips the filtered project folder into a temp file, imports it,
 * and then initialises version control. The class is exported for MEF as ICloudProjectsService,
 * and its collaborators arrive through imported properties.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject
{
    using Microsoft.VisualStudioTools.Project;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using SharpCompress.Archives;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.CloudProjects;
    using Telerik.BlackDragon.Client.CloudProjects.Services;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.ServerClient;
    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.VersionControlService;
    using Telerik.BlackDragon.Common.Helpers;
    using Telerik.BlackDragon.Common.IO;

    [Export(typeof(ICloudProjectsService))]
    public class CloudProjectsService : ICloudProjectsService
    {
        /// <summary>
        /// Key of the single AppData entry that carries the user's description, shared by the clone
        /// data and the creation data.
        /// </summary>
        private const string DescriptionPropertyName = "Description";
        /// <summary>
        /// The two supported project types. GetTemplateIdentifier throws for any other GUID, so
        /// CreateCloudApp and TryImportCode fail before any network call for other project kinds.
        /// </summary>
        private readonly IDictionary<Guid, string> projectGuidToTemplate = new Dictionary<Guid, string>()
        {
            { ProjectTypeIdentifiers.CordovaProjectTypeGuid, "Telerik.Mobile.Cordova.Blank" },
            { ProjectTypeIdentifiers.NativeScriptProjectTypeGuid, "Telerik.Mobile.NS.Blank" }
        };

        /// <summary>
        /// Backing delegate for the explicit event accessors. Only CreateCloudApp raises it, not
        /// TryImportCode.
        /// </summary>
        private event EventHandler cloudAppCreated;

        public event EventHandler CloudAppCreated
        {
            add { this.cloudAppCreated += value; }
            remove { this.cloudAppCreated -= value; }
        }

        /// <summary>
        /// The imported properties are set by MEF composition; on an instance built with new they
        /// stay null unless assigned by hand.
        /// </summary>
        [Import]
        public IFileContentsProvider FileContentsProvider { get; set; }

        [Import]
        public ITapService TapService { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        [Import]
        public IVsSolutionHelper VsSolutionHelper { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public ICloudAppCloneService CloneService { get; set; }

        [Import]
        public ISolutionConfigurationService SolutionConfigurationService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public async Task<IEnumerable<TapApplication>> GetCloudApplicationsAsync()
        {
            Tenant tenant = this.AuthenticationService.GetTenant();
            IEnumerable<TapApplication> applicationList = await this.TapService.GetApplications(tenant.Id);
            // Only Hybrid and Native applications are listed; other application types of the
            // tenant are dropped.
            var filteredApplications = applicationList.Where(a => a.Type == ApplicationType.Hybrid || a.Type == ApplicationType.Native);
            return filteredApplications;
        }

        public async Task<IEnumerable<ProjectData>> GetAppBuilderProjects(ApplicationInfo appInfo)
        {
            // The application is fetched as a solution whose Items may hold several kinds of item;
            // OfType keeps only ProjectData and also drops null entries.
            var solution = await this.HttpServiceContext.GetExecutor<IApplicationServiceContract>().ExecuteAsync(o => o.GetApplication(appInfo));

            var projects = solution.Items.OfType<ProjectData>();
            return projects;
        }

        /// <summary>
        /// The destination is location combined with projectName. With a remote clone URL the
        /// download runs only after the user confirms the clone dialog; without one it runs
        /// straight away.
        /// </summary>
        public virtual async Task DownloadCloudProjectAsync(string appId, string location, string projectName)
        {
            var appInfo = CreateApplicationInfo(appId);

            var cloneUrl = await this.CloneService.GetRemoteCloneUrlAsync(appInfo);
            if (!string.IsNullOrEmpty(cloneUrl))
            {
                var fullProjectPath = Path.Combine(location, projectName);
                var cloneLocalResult = await this.CloneService.ShowCloneLocalDialogAsync(fullProjectPath, cloneUrl);

                // Cancelling, or any result other than true, ends the method silently with nothing
                // downloaded.
                if (cloneLocalResult.DialogResult == true)
                {
                    await this.DownloadCloudProjectCoreAsync(appInfo, location, projectName);
                }
            }
            else
            {
                await this.DownloadCloudProjectCoreAsync(appInfo, location, projectName);
            }
        }

        /// <summary>
        /// Exports the app as an archive stream, lets the solution helper create the solution from
        /// it, then activates the configuration saved for the tenant. Activation comes last because
        /// it acts on the solution just created.
        /// </summary>
        private async Task DownloadCloudProjectCoreAsync(ApplicationInfo applicationInfo, string location, string projectName)
        {
            var archivePackage = await this.GetProjectArchiveAsync(applicationInfo);

            this.VsSolutionHelper.DownloadAppBuilderArchiveAndCreateSolution(
                archivePackage,
                location,
                projectName,
                false);

            var configuration = await this.GetActiveConfigurationAsync();
            if (!string.IsNullOrEmpty(configuration))
            {
                try
                {
                    this.SolutionConfigurationService.ActivateConfiguration(configuration);
                }
                catch (Exception ex)
                {
                    // A failed activation is only logged, so the download itself still counts as
                    // successful.
                    this.Logger.LogSilently(ex);
                }
            }
        }

        /// <summary>
        /// Looks up the current tenant's Id in the user settings' AccountEnvironments. Example:
        /// with the map holding tenant "A" mapped to "Release" and tenant "A" signed in, the result
        /// is "Release"; with tenant "B" it is an empty string, which the caller reads as nothing
        /// to activate.
        /// </summary>
        private async Task<string> GetActiveConfigurationAsync()
        {
            var settings = await this.TapService.GetUserSettings();

            var accountEnvironments = settings.AccountEnvironments;

            if (accountEnvironments != null)
            {
                var tenant = this.AuthenticationService.GetTenant();

                var result = string.Empty;

                if (accountEnvironments.TryGetValue(tenant.Id, out result))
                {
                    return result;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the id of the app the code was imported into, or null when CreateAppAsync yields
        /// nothing because the clone dialog was cancelled. If the dialog returns an existing
        /// application, the local code is still imported into it and the event is still raised.
        /// </summary>
        public async Task<string> CreateCloudApp(string projectName, string description, WelmelinProjectNode project)
        {
            var tenant = this.AuthenticationService.GetTenant();
            var templateIdentifier = this.GetTemplateIdentifier(project.ProjectGuid);
            var projectLocation = project.GetWorkingDirectory();
            var tapApp = await this.CreateAppAsync(tenant.Id, projectName, templateIdentifier, description, projectLocation);
            if (tapApp != null)
            {
                // The id comes from the server response, and projectName becomes the solution
                // name.
                ApplicationInfo appInfo = CreateApplicationInfo(tapApp.Id, projectName);

                await this.CreateArchiveAndImportToCloud(projectLocation, appInfo, projectName);
                // Version control is initialised only after the archive import has finished.
                await this.HttpServiceContext.GetExecutor<IApplicationVersionControlServiceContract>().ExecuteAsync(o => o.Init(appInfo));

                // Raised only after import and init both succeed; an exception in either skips it.
                EventHelper.RaiseEvent(this, this.cloudAppCreated);

                return appInfo.AppId;
            }

            return null;
        }

        /// <summary>
        /// Pushes local code into an existing app that has none yet. It throws if the server can
        /// already load the app, returns false when the clone dialog is cancelled, and returns true
        /// after import and init.
        /// </summary>
        public async Task<bool> TryImportCode(string appId, string projectName, WelmelinProjectNode project)
        {
            ApplicationInfo appInfo = CreateApplicationInfo(appId, projectName);
            string projectLocation = project.GetWorkingDirectory();

            var canLoadApp = await this.HttpServiceContext.GetExecutor<IApplicationServiceContract>().ExecuteAsync(o => o.CanLoadApplication(appInfo));
            if (canLoadApp)
            {
                throw new Exception("This app already has code.");
            }

            // Resolved after the load check, so an app that already has code reports that error
            // even for an unsupported project type.
            var templateIdentifier = this.GetTemplateIdentifier(project.ProjectGuid);
            var enabled = await this.EnableAppAsync(appInfo, projectName, templateIdentifier, projectLocation);

            if (enabled)
            {
                await this.CreateArchiveAndImportToCloud(projectLocation, appInfo, projectName);
                await this.HttpServiceContext.GetExecutor<IApplicationVersionControlServiceContract>().ExecuteAsync(o => o.Init(appInfo));

                return true;
            }
            else
            {
                return false;
            }
        }

        private async Task<Stream> GetProjectArchiveAsync(ApplicationInfo applicationInfo)
        {
            // The false argument is passed to ExportApplication unchanged; the returned stream
            // goes to the solution helper.
            return await this.HttpServiceContext.GetExecutor<IApplicationServiceContract>()
                .ExecuteAsync(o => o.ExportApplication(applicationInfo, false));
        }

        /// <summary>
        /// projectName is optional; the download path omits it, leaving SolutionName null.
        /// </summary>
        private static ApplicationInfo CreateApplicationInfo(string appId, string projectName = null)
        {
            return new ApplicationInfo()
            {
                AppId = appId,
                SolutionName = projectName
            };
        }

        /// <summary>
        /// Path.GetTempFileName creates an empty file whose path the archive is then saved to. The
        /// finally block deletes it whether the import succeeds or throws.
        /// </summary>
        private async Task CreateArchiveAndImportToCloud(string projectLocation, ApplicationInfo appInfo, string projectName)
        {
            var tempPath = Path.GetTempFileName();
            try
            {
                await this.CreateProjectArchive(projectLocation, tempPath);
                // This request carries an empty SolutionName and uses projectName as the project
                // name.
                var applicationProjectInfo = new ApplicationProjectInfo()
                {
                    AppId = appInfo.AppId,
                    SolutionName = string.Empty,
                    ProjectName = projectName
                };

                await this.ImportProjectArchive(applicationProjectInfo, tempPath);
            }
            finally
            {
                this.FileSystemHelper.Delete(tempPath);
            }
        }

        /// <summary>
        /// The filter must be initialised before IsMatch is called. Every file under
        /// projectLocation is added, and then each entry the filter does not match is removed, so
        /// IsMatch decides what is kept, not what is excluded.
        /// </summary>
        private async Task CreateProjectArchive(string projectLocation, string archiveLocation)
        {
            var filter = new CloudAppSyncFileFilter(this.FileContentsProvider, FileSystemReference.FromPath(projectLocation));

            await filter.InitlializeAsync();

            using (var sevenZipArchive = SharpCompress.Archives.Zip.ZipArchive.Create())
            {
                sevenZipArchive.AddAllFromDirectory(projectLocation);

                // ToArray copies the entries to remove before removal starts, so the archive's
                // entry collection is not changed while it is being enumerated.
                var filteredEntries = sevenZipArchive.Entries
                    .Where(e => !filter.IsMatch(FileSystemReference.FromPath(e.Key)))
                    .ToArray();

                filteredEntries.ForEach(e => sevenZipArchive.RemoveEntry(e));

                // The archive is written to the temp path with Deflate compression.
                sevenZipArchive.SaveTo(archiveLocation, new SharpCompress.Writers.WriterOptions(SharpCompress.Common.CompressionType.Deflate));
            }
        }

        private async Task ImportProjectArchive(ApplicationProjectInfo applicationProjectInfo, string archivePath)
        {
            // The stream is disposed when the using block ends, after the awaited ImportProject
            // call has finished, so the upload must complete inside ExecuteAsync.
            using (var archivePackage = this.FileSystemHelper.OpenFile(archivePath))
            {
                await this.HttpServiceContext.GetExecutor<IApplicationProjectServiceContract>()
                    .ExecuteAsync(o => o.ImportProject(applicationProjectInfo, archivePackage, true));
            }
        }

        /// <summary>
        /// When the local project has a clone URL, the user chooses in the clone dialog, which gets
        /// the account id as solution space. Confirming with an existing application returns it
        /// without creating anything, confirming without one creates an app from the template, and
        /// cancelling returns null. With no URL, the app is created straight away.
        /// </summary>
        private async Task<TapApplication> CreateAppAsync(string accountId, string projectName, string templateIdentifier, string description, string projectLocation)
        {
            var cloneUrl = await this.CloneService.GetLocalCloneUrlAsync(projectLocation);
            if (!string.IsNullOrEmpty(cloneUrl))
            {
                var cloneData = new ApplicationCloneData
                {
                    SolutionName = projectName,
                    SolutionSpaceName = accountId,
                    AppData = new Dictionary<string, object>()
                    {
                        { DescriptionPropertyName, description }
                    },
                };

                var cloneResult = await this.CloneService.ShowCloneRemoteDialogAsync(cloneData, cloneUrl);

                if (cloneResult.DialogResult == true)
                {
                    if (cloneResult.HasApplication)
                    {
                        return cloneResult.ApplicationData;
                    }
                    else
                    {
                        return await this.CreateAppCoreAsync(accountId, projectName, templateIdentifier, description);
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return await this.CreateAppCoreAsync(accountId, projectName, templateIdentifier, description);
            }
        }

        /// <summary>
        /// AccountId is the tenant id, and the server's created application is the result.
        /// </summary>
        private Task<TapApplication> CreateAppCoreAsync(string accountId, string projectName, string templateIdentifier, string description)
        {
            var createData = new ApplicationCreationData()
            {
                AccountId = accountId,
                ProjectName = projectName,
                TemplateIdentifier = templateIdentifier,
                AppData = new Dictionary<string, object>()
                {
                    { DescriptionPropertyName, description }
                },
            };

            return this.HttpServiceContext.GetExecutor<IApplicationServiceContract>().ExecuteAsync(o => o.CreateApplication(createData));
        }

        /// <summary>
        /// Follows the same branching as CreateAppAsync but for an app that already exists,
        /// returning whether the import should continue. SolutionSpaceName is copied from
        /// applicationInfo, which CreateApplicationInfo leaves unset.
        /// </summary>
        private async Task<bool> EnableAppAsync(ApplicationInfo applicationInfo, string projectName, string templateIdentifier, string projectLocation)
        {
            var cloneUrl = await this.CloneService.GetLocalCloneUrlAsync(projectLocation);
            if (!string.IsNullOrEmpty(cloneUrl))
            {
                var cloneData = new ApplicationCloneData
                {
                    AppId = applicationInfo.AppId,
                    SolutionName = applicationInfo.SolutionName,
                    SolutionSpaceName = applicationInfo.SolutionSpaceName,
                };

                var cloneResult = await this.CloneService.ShowCloneRemoteDialogAsync(cloneData, cloneUrl);

                if (cloneResult.DialogResult == true)
                {
                    // An application chosen in the dialog skips enabling, yet true is still
                    // returned, so the caller goes on to import.
                    if (!cloneResult.HasApplication)
                    {
                        await this.EnableAppCoreAsync(applicationInfo, projectName, templateIdentifier);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                await this.EnableAppCoreAsync(applicationInfo, projectName, templateIdentifier);

                return true;
            }
        }

        /// <summary>
        /// Example: a NativeScript project GUID yields "Telerik.Mobile.NS.Blank". Any GUID not in
        /// the map raises NotSupportedException, with the GUID in the message.
        /// </summary>
        private string GetTemplateIdentifier(Guid projectGuid)
        {
            string templateIdentifier;

            if (this.projectGuidToTemplate.TryGetValue(projectGuid, out templateIdentifier))
            {
                return templateIdentifier;
            }

            throw new NotSupportedException($"Project with GUID {projectGuid} is not supported!");
        }

        /// <summary>
        /// Sends the project name and template identifier as template expansion data with the
        /// EnableApplication request.
        /// </summary>
        private Task EnableAppCoreAsync(ApplicationInfo applicationInfo, string projectName, string templateIdentifier)
        {
            var templateData = new ProjectTemplateExpansionData(projectName, templateIdentifier);
            return this.HttpServiceContext.GetExecutor<IApplicationServiceContract>()
                .ExecuteAsync(o => o.EnableApplication(applicationInfo, templateData));
        }
    }
}
