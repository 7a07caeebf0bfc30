// Stand-in for the project-system base's configurations (Microsoft.VisualStudioTools.Project.ConfigProvider,
// ProjectConfig): a named configuration whose buildable form builds the project file with MSBuild.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudioTools.Project
{
    public class ConfigProvider
    {
        private readonly ProjectNode project;
        private readonly Dictionary<string, ProjectConfig> configurations = new Dictionary<string, ProjectConfig>(StringComparer.OrdinalIgnoreCase);

        public ConfigProvider(ProjectNode project)
        {
            this.project = project;
        }

        public virtual object GetProjectConfiguration(string configName)
        {
            ProjectConfig config;
            if (!this.configurations.TryGetValue(configName, out config))
            {
                config = new ProjectConfig(this.project, configName);
                this.configurations.Add(configName, config);
            }

            return config;
        }
    }

    public class ProjectConfig
    {
        private readonly ProjectNode project;

        public ProjectConfig(ProjectNode project, string configName)
        {
            this.project = project;
            this.ConfigName = configName;
        }

        public string ConfigName { get; private set; }

        public int get_BuildableProjectCfg(out IVsBuildableProjectCfg pb)
        {
            pb = new BuildableProjectConfig(this.project, this.ConfigName);
            return VSConstants.S_OK;
        }

        private sealed class BuildableProjectConfig : IVsBuildableProjectCfg
        {
            private readonly ProjectNode project;
            private readonly string configName;

            public BuildableProjectConfig(ProjectNode project, string configName)
            {
                this.project = project;
                this.configName = configName;
            }

            /// <summary>
            /// Ignores the output pane and options and passes only the configuration name to the
            /// project. The base's configuration writes its build output to the given pane.
            /// </summary>
            public int StartBuild(IVsOutputWindowPane pIVsOutputWindowPane, uint dwOptions)
            {
                this.project.StartBuild(this.configName);
                return VSConstants.S_OK;
            }

            /// <summary>
            /// Keeps no callback and hands back cookie 0, so the caller never hears of a build
            /// starting or ending. The base's configuration registers the callback and returns a
            /// cookie for it.
            /// </summary>
            public int AdviseBuildStatusCallback(IVsBuildStatusCallback pIVsBuildStatusCallback, out uint pdwCookie)
            {
                pdwCookie = 0;
                return VSConstants.S_OK;
            }

            public int get_ProjectCfg(out IVsProjectCfg ppIVsProjectCfg)
            {
                ppIVsProjectCfg = null;
                return VSConstants.E_NOTIMPL;
            }

            /// <summary>
            /// Leaves the supported and ready flags unset, whereas the base's buildable
            /// configuration fills them to say whether a build can start now.
            /// </summary>
            public int QueryStartBuild(uint dwOptions, int[] pfSupported, int[] pfReady)
            {
                return VSConstants.S_OK;
            }

            public int QueryStartClean(uint dwOptions, int[] pfSupported, int[] pfReady)
            {
                return VSConstants.S_OK;
            }

            public int QueryStartUpToDateCheck(uint dwOptions, int[] pfSupported, int[] pfReady)
            {
                return VSConstants.S_OK;
            }

            /// <summary>
            /// Reports the build as done straight away, whatever StartBuild began. The base's
            /// configuration reports done only once no build is running.
            /// </summary>
            public int QueryStatus(out int pfBuildDone)
            {
                pfBuildDone = 1;
                return VSConstants.S_OK;
            }

            public int StartClean(IVsOutputWindowPane pIVsOutputWindowPane, uint dwOptions)
            {
                return VSConstants.E_NOTIMPL;
            }

            public int StartUpToDateCheck(IVsOutputWindowPane pIVsOutputWindowPane, uint dwOptions)
            {
                return VSConstants.E_NOTIMPL;
            }

            public int Stop(int fSync)
            {
                return VSConstants.S_OK;
            }

            public int UnadviseBuildStatusCallback(uint dwCookie)
            {
                return VSConstants.S_OK;
            }

            public int Wait(uint dwMilliseconds, int fTickWhenMessageQNotEmpty)
            {
                return VSConstants.S_OK;
            }
        }
    }

    /// <summary>
    /// Helpers of the base.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Parses "{guid1};{guid2}"; empty parts are skipped.
        /// </summary>
        public static Guid[] GuidsArrayFromSemicolonDelimitedStringOfGuids(string guidList)
        {
            if (guidList == null)
            {
                return new Guid[0];
            }

            var guids = new List<Guid>();
            foreach (var part in guidList.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                guids.Add(new Guid(part.Trim()));
            }

            return guids.ToArray();
        }

        /// <summary>
        /// Splits a bitmap strip of 16x16 images into an image list.
        /// </summary>
        public static System.Windows.Forms.ImageList GetImageList(System.IO.Stream imageStream)
        {
            var imageList = new System.Windows.Forms.ImageList();
            if (imageStream == null)
            {
                return imageList;
            }

            var bitmap = new System.Drawing.Bitmap(imageStream);
            imageList.ImageSize = new System.Drawing.Size(16, 16);
            imageList.Images.AddStrip(bitmap);
            return imageList;
        }

        /// <summary>
        /// True when both references reach one object: the same managed object, or COM objects with one IUnknown.
        /// </summary>
        public static bool IsSameComObject(object obj1, object obj2)
        {
            if (obj1 == null || obj2 == null)
            {
                return false;
            }

            if (ReferenceEquals(obj1, obj2))
            {
                return true;
            }

            if (!System.Runtime.InteropServices.Marshal.IsComObject(obj1) || !System.Runtime.InteropServices.Marshal.IsComObject(obj2))
            {
                return false;
            }

            var unknown1 = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(obj1);
            var unknown2 = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(obj2);
            try
            {
                return unknown1 == unknown2;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.Release(unknown1);
                System.Runtime.InteropServices.Marshal.Release(unknown2);
            }
        }

        /// <summary>
        /// Saves every open document that has unsaved changes, through the shell's running document table.
        /// </summary>
        public static void SaveDirtyFiles()
        {
            var documentTable = Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
            if (documentTable != null)
            {
                ErrorHandler.ThrowOnFailure(documentTable.SaveDocuments((uint)__VSRDTSAVEOPTIONS.RDTSAVEOPT_SaveIfDirty, null, VSConstants.VSITEMID_NIL, 0));
            }
        }
    }
}
