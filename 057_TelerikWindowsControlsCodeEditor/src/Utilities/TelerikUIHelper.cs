namespace Telerik.Windows.Controls.CodeEditor.Utilities
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Resources;

    /// <summary>
    /// Provides helper methods used by the Telerik UI for Wpf.
    /// </summary>
    internal static class TelerikUIHelper
    {
        /// <summary>
        /// Gets the resource Uri.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>Uri for the resource.</returns>
        public static System.Uri GetResourceUri(string resource)
        {
            // Builds a pack-style relative URI from the short assembly name, for example
            // "/Asm;component/Images/x.png".
            AssemblyName aName = new AssemblyName(typeof(TelerikUIHelper).Assembly.FullName);

            string uri = "/" + aName.Name + ";component/" + resource;
            Uri resourceUri = new Uri(uri, UriKind.Relative);
            return resourceUri;
        }

        /// <summary>
        /// Gets the resource stream.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns>Stream object for the resource.</returns>
        public static Stream GetResourceStream(string resource)
        {
            Uri resourceUri = TelerikUIHelper.GetResourceUri(resource);

            // Application.GetResourceStream returns null when the resource is missing, so this
            // line throws NullReferenceException.
            StreamResourceInfo info = Application.GetResourceStream(resourceUri);
            return info.Stream;
        }

        /// <summary>
        /// Gets the focused element in the focus scope of the specified element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>The focused element.</returns>
        public static DependencyObject GetFocusedElement(UIElement element)
        {
            var scope = FocusManager.GetFocusScope(element);
            // Looks up focus within the element's logical focus scope, not keyboard focus.
            return (DependencyObject)FocusManager.GetFocusedElement(scope);
        }
    }
}
