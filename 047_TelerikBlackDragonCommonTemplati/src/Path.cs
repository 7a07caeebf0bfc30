/*
 * Path helpers that hide System.IO.Path in this namespace. Combine drops null or empty parts and
 * joins the rest with backslashes, and GetExtension returns text from the first dot, so
 * "a.xaml.cs" gives ".xaml.cs".
 */
using System;
using System.Linq;

namespace Telerik.BlackDragon.Common.Templating
{
    static class Path
    {
        internal static string Combine(params string[] components)
        {
            components = components.Where(s => !string.IsNullOrEmpty(s)).ToArray();
            return string.Join("\\", components);
        }

        internal static string GetExtension(string path)
        {
            if (path != null)
            {
                int i = path.IndexOf('.');
                if (i >= 0)
                {
                    return path.Substring(i);
                }

                return string.Empty;
            }

            return null;
        }
    }
}
