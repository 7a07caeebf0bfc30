/*
 * Reads a Windows Phone XAP package, which is a zip archive, once at construction. The App element
 * attributes of its WMAppManifest.xml become an AppManifest, and ApplicationIcon.png is copied out
 * to a temporary file whose path is exposed. FromPath is the only way to create one, so a missing
 * entry or manifest attribute makes creation throw rather than leave a partly filled object.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using SharpCompress.Archives.Zip;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    public class XapPackageInfo
    {
        private const string AppNode = "//App";
        private const string AppIconFileName = "ApplicationIcon.png";

        public AppManifest Manifest { get; private set; }

        public string IconPath { get; private set; }

        public string Path { get; private set; }

        private XapPackageInfo(string path)
        {
            this.Path = path;
            // The manifest is read before the icon is extracted, and each step opens the archive
            // separately.
            this.Manifest = this.ReadAppManifest();
            this.IconPath = this.ExtractIconFile();
        }

        public static XapPackageInfo FromPath(string path)
        {
            return new XapPackageInfo(path);
        }

        private string ExtractIconFile()
        {
            using (var zipArchive = ZipArchive.Open(this.Path))
            {
                using (var icon = GetFileFromXap(zipArchive, XapPackageInfo.AppIconFileName))
                {
                    // GetTempFileName already creates an empty file; FileMode.Create truncates and
                    // reuses it.
                    var tempFilePath = System.IO.Path.GetTempFileName();
                    using (var fileStream = new FileStream(tempFilePath, FileMode.Create))
                    {
                        icon.CopyTo(fileStream);
                    }

                    return tempFilePath;
                }
            }
        }

        private AppManifest ReadAppManifest()
        {
            using (var zipArchive = ZipArchive.Open(this.Path))
            {
                using (var manifestStream = GetFileFromXap(zipArchive, AppManifest.WMAppManifestFile))
                {
                    XmlDocument doc = new XmlDocument();
                    // A null resolver keeps loading from fetching external DTDs or entities.
                    doc.XmlResolver = null;

                    doc.Load(manifestStream);

                    // SelectSingleNode returns the first App element found anywhere in the
                    // document.
                    XmlNode appNode = doc.DocumentElement.SelectSingleNode(XapPackageInfo.AppNode);

                    return AppManifest.FromAttributeCollection(appNode.Attributes);
                }
            }
        }

        private static Stream GetFileFromXap(ZipArchive xapArchive, string fileName)
        {
            // Entry keys are compared whole and ignoring case, so a file inside a subfolder of the
            // archive is not found by its bare name.
            var manifestFileInfo = xapArchive.Entries.FirstOrDefault(c => c.Key.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));

            if (manifestFileInfo != null)
            {
                return manifestFileInfo.OpenEntryStream();
            }

            throw new FileNotFoundException(string.Format("Cannot find {0} in the application package", fileName));
        }
    }
}
