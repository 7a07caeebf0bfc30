/*
 * An MSBuild task that sets its IsJson output to whether the imported JSON project file factory
 * finds a project file in the process's current working directory. It reports success whether or
 * not a file is found.
 */
using System.ComponentModel.Composition;
using System.IO;

using Microsoft.Build.Framework;
using Telerik.BlackDragon.Client.Build.Tasks;
using Telerik.BlackDragon.Common.Projects;

namespace Telerik.BlackDragon.Client.Build
{
    public class CheckProjectFileFormat : ComposableTask
    {
        [Import]
        public IJsonProjectFileFactory JsonProjectFileFactory { get; set; }

        [Required]
        public string JsonProjectFileName { get; set; }

        [Output]
        public bool IsJson { get; set; }

        protected override bool ExecuteCore()
        {
            // IsJson is only set when ExecuteCore runs, which happens after the base class has
            // filled in the factory import.
            this.IsJson = this.JsonProjectFileFactory.Exists(Directory.GetCurrentDirectory());
            return true;
        }
    }
}
