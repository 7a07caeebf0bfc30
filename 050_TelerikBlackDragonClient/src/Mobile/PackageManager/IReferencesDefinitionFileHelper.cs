/*
 * Declares how a references definition file is handled: one member takes a project and returns a
 * path string, and the others read references from that path, append to them or overwrite them.
 */
namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    public interface IReferencesDefinitionFileHelper
    {string EnsureReferenceDefinitionsFileAddedToProject(IWelmelinProject project);
        System.Collections.Generic.IEnumerable<string> ParseExistingReferences(string referencesDefinitionFilePath);
        void AppendReferences(string referencesDefinitionFilePath,System.Collections.Generic.IEnumerable<string> references);
        void SetReferences(string referencesDefinitionFilePath,System.Collections.Generic.IEnumerable<string> references);
    }
}
