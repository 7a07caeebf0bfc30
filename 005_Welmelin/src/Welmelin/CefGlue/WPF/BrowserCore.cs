/*
 * Keeps CLR objects registered under names in a dictionary that is visible inside the assembly.
 * Registering an existing name replaces the earlier object instead of throwing.
 */
using System.Collections.Generic;
using Xilium.CefGlue;

namespace Welmelin.CefGlue.WPF
{
    public class BrowserCore
    {
        private readonly IDictionary<string, object> boundObjects = new Dictionary<string, object>();

        internal IDictionary<string, object> BoundObjects
        {
            get { return this.boundObjects; }
        }

        internal void RegisterJsObject(string name, object objectToBind)
        {
            this.boundObjects[name] = objectToBind;
        }
    }
}
