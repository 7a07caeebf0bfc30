/*
 * Base class for templated controls that look up named parts of their template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Represents base class for controls
    /// </summary>
    public abstract class ControlBase : Control
    {    
        protected T GetRequiredTemplateChild<T>(string childName, bool crashIfNotFound = true) where T : DependencyObject
        {
            // A missing part returns null when crashIfNotFound is false; a part of another type
            // makes this cast throw.
            var child = (T)GetTemplateChild(childName);
            if (child == null)
            {
                if (crashIfNotFound)
                    throw new System.NullReferenceException(childName + " is missing!");
            }

            return child;
        }
    }
}
