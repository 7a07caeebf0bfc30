/*
 * Writes docking settings for a tool window type under ToolWindows\{type GUID} when the package is
 * registered. Window is always set to DocumentWell. DockedWidth and DockedHeight are written only
 * when set to a positive value.
 */
using System;
using System.Globalization;
using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client.Attributes
{
    /// <summary>
    /// AllowMultiple is true, so one package can carry an instance for each of its tool window
    /// types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class SetToolWindowDockingOptionsAttribute : RegistrationAttribute
    {
        public int DockedWidth { get; set; }
        public int DockedHeight { get; set; }

        public Type ToolType { get; private set; }

        private string RegKeyName
        {
            get
            {
                // Type.GUID reads the type's GUID in braced "B" form, and InvariantCulture keeps
                // the key name the same on any machine.
                return string.Format(CultureInfo.InvariantCulture, "ToolWindows\\{0}", this.ToolType.GUID.ToString("B"));
            }
        }

        public SetToolWindowDockingOptionsAttribute(Type toolType)
        {
            this.ToolType = toolType;
        }


        public override void Register(RegistrationContext context)
        {
            using (var key = context.CreateKey(this.RegKeyName))
            {
                key.SetValue("Window", "DocumentWell");

                // A width left at its default of 0, or set negative, writes no DockedWidth value
                // at all.
                if (this.DockedWidth > 0)
                {
                    key.SetValue("DockedWidth", this.DockedWidth);
                }

                // The same rule applies to height: a value of 0 or less writes nothing.
                if (this.DockedHeight > 0)
                {
                    key.SetValue("DockedHeight", this.DockedHeight);
                }
            }
        }

        public override void Unregister(RegistrationContext context)
        {
        }
    }
}
