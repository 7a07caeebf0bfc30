/*
 * NativeScript framework configuration, exported under the name that the NativeScript metadata
 * synchronization controller imports. It supplies NativeScript.json and Resources/NativeScript to
 * the base class. Once imports are satisfied, it computes the local resources path inside the
 * extension root folder.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;

namespace Telerik.BlackDragon.Client.Mobile
{
    [Export("NativeScriptFrameworkConfiguration", typeof(IFrameworkConfiguration))]
    public class NativeScriptConfiguration : FrameworkConfigurationBase
    {
        [Import]
        public ISelnoRex SelnoRex { get; set; }

        /// <summary>
        /// Stays null until OnImportsSatisfied runs, so LocalResourcesPath is null before that.
        /// </summary>
        private string nativeScriptResourcesLocalPath = null;

        public override string LocalResourcesPath
        {
            get {
                return this.nativeScriptResourcesLocalPath;
            }
        }

        protected override string JsonFileName
        {
            get { return "NativeScript.json"; }
        }

        protected override string FrameworkResourcesRelativePath
        {
            get { return "Resources/NativeScript"; }
        }

        public override void OnImportsSatisfied()
        {
            // Forward slashes become backslashes, so a root folder R gives
            // R\Resources\NativeScript. The path is set before the base call, so base logic that
            // runs there already sees it.
            this.nativeScriptResourcesLocalPath = Path.Combine(this.SelnoRex.ExtensionRootFolder, this.FrameworkResourcesRelativePath.Replace("/", "\\"));
            base.OnImportsSatisfied();
        }
    }
}
