/*
 * Unpacks the adb tool embedded as resources of this assembly into an "adb" folder under the
 * system temp path, then returns the path of the executable to run. Bootstrap creates that folder
 * first. It then copies each resource whose name carries the current platform's folder name, and
 * on macOS it marks each copied file executable.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Common.Helpers;
using Mono.Unix.Native;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    internal static class AdbBootstrapper
    {
        internal static string Bootstrap()
        {
            var adbFolder = CreateADBDirectory();
            var manifestResourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            var currentOSFolderName = Environment.OSVersion.Platform.IsWindows() ? "windows" : "darwin";
            // Resource names are expected to look like Some.Assembly.ADB.darwin.adb. The part
            // after ".ADB." starts with the platform folder name and the rest is the file name, so
            // that example gives folder "darwin" and file "adb".
            var resourcesToUnpack = manifestResourceNames.Where(t => t.Contains("ADB"));
            foreach (var resourceToUnpack in resourcesToUnpack)
            {
                string platformIconName = resourceToUnpack.Split(new string[] { ".ADB." }, StringSplitOptions.None)[1];
                var operatingSystemFolderName = platformIconName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0];

                if (currentOSFolderName == operatingSystemFolderName)
                {
                    var fileName = platformIconName.Substring(operatingSystemFolderName.Length + 1);
                    var fullFilePath = Path.Combine(adbFolder, fileName);

                    // An old copy is deleted before writing because File.OpenWrite does not
                    // truncate an existing file. If deletion fails, this resource is skipped and
                    // the existing file stays in place.
                    if (File.Exists(fullFilePath))
                    {
                        try
                        {
                            File.Delete(fullFilePath);
                        }
                        catch (Exception)
                        {
                            // If adb cannot be deleted continue. It might be already exists from last Welmelin run.
                            continue;
                        }
                    }

                    using (var inputStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceToUnpack))
                    using (var fileStream = File.OpenWrite(fullFilePath))
                    {
                        inputStream.CopyTo(fileStream);
                    }

                    if (Environment.OSVersion.Platform.IsDarwin())
                    {
                        //set adb execution rights on mac
                        Syscall.chmod(fullFilePath, FilePermissions.ALLPERMS);
                    }
                }
            }

            // The path is built whether or not unpacking succeeded, so callers get the expected
            // location even when a stale copy was kept.
            var adbExecutableName = Environment.OSVersion.Platform.IsDarwin() ? "adb" : "adb.exe";
            return Path.Combine(adbFolder, adbExecutableName);
        }
        
        private static string CreateADBDirectory()
        {
            var adbFolder = Path.Combine(Path.GetTempPath(), "adb");

            if (!Directory.Exists(adbFolder))
            {
                Directory.CreateDirectory(adbFolder);
            }

            return adbFolder;
        }
    }
}
