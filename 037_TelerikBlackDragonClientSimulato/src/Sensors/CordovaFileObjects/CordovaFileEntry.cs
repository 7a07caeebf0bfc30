/*
 * Describes a file as a CordovaEntry; both filling constructors pass the fixed flags true and
 * false to the base, the first leaving the filesystem name null and the second supplying it.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    public class CordovaFileEntry : CordovaEntry
    {
        public CordovaFileEntry() { }

        public CordovaFileEntry(string name, string fullPath, string url, bool isLegacyCordova)
            : base(name, true, false, fullPath, url, null, isLegacyCordova)
        {
        }

        public CordovaFileEntry(string name, string fullPath, string url, string filesystemName, bool isLegacyCordova)
            : base(name, true, false, fullPath, url, filesystemName, isLegacyCordova)
        {
        }
    }
}
