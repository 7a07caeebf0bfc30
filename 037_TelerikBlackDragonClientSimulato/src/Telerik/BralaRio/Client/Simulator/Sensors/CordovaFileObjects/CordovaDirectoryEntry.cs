/*
 * Directory variant of CordovaEntry: both constructors fix isFile to false and isDirectory to
 * true. The four-argument one leaves the filesystem name null, while the five-argument one stores
 * the name it is given.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    public class CordovaDirectoryEntry : CordovaEntry
    {
        public CordovaDirectoryEntry()
            : base()
        {
        }

        public CordovaDirectoryEntry(string name, string fullPath, string url, bool isLegacyCordova)
            : base(name, false, true, fullPath, url, filesystemName: null, isLegacyCordova: isLegacyCordova)
        {
        }

        public CordovaDirectoryEntry(string name, string fullPath, string url, string filesystemName, bool isLegacyCordova)
            : base(name, false, true, fullPath, url, filesystemName: filesystemName, isLegacyCordova: isLegacyCordova)
        {
        }
    }
}
