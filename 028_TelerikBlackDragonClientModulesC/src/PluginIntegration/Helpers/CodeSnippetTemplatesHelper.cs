/*
 * Reads a text template embedded in this assembly, forming the resource name by putting the file
 * name after the resources namespace prefix, and returns the whole resource as one string.
 */
using System.IO;
using System.Reflection;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.Helpers
{
    internal static class CodeSnippetTemplatesHelper
    {
        private const string TemplatesResourcePrefix = "Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.Resources.{0}";

        public static string GetCodeSnippetTemplate(string templateFileName)
        {
            var templateFullName = string.Format(TemplatesResourcePrefix, templateFileName);

            var assembly = Assembly.GetExecutingAssembly();
            // A name with no matching embedded resource gives a null stream, which the
            // StreamReader constructor rejects with ArgumentNullException.
            using (var stream = assembly.GetManifestResourceStream(templateFullName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
