// Written for this part: the category attribute its gauge and map properties carry (the sources use it but no file
// held it). The category name is shown as given.
using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls
{
    /// <summary>The property grid category of a property.</summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : CategoryAttribute
    {
        public SRCategoryAttribute(string category)
            : base(category)
        {
        }
    }
}
