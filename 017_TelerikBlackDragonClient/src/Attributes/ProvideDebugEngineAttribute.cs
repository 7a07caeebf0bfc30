using System;
using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client.Attributes
{
    /// <summary>
    /// Registers a debug engine under AD7Metrics\Engine\{engine id}: the debugger creates the engine named by a
    /// launch's custom engine id from the COM class written here, which the package registers as well
    /// (ProvideObject). The engine is managed code, so it is always loaded in the IDE's process. No program
    /// provider is written: the engine announces its own program node on the port it launched on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ProvideDebugEngineAttribute : RegistrationAttribute
    {
        private const string EnginesRegistryKey = "AD7Metrics\\Engine";

        public ProvideDebugEngineAttribute(string engineId, string name, Type engineType)
        {
            this.EngineId = new Guid(engineId);
            this.Name = name;
            this.EngineType = engineType;
        }

        public Guid EngineId { get; private set; }

        public string Name { get; private set; }

        public Type EngineType { get; private set; }

        private string RegKeyName
        {
            get { return EnginesRegistryKey + "\\" + this.EngineId.ToString("B"); }
        }

        public override void Register(RegistrationContext context)
        {
            using (var key = context.CreateKey(this.RegKeyName))
            {
                key.SetValue(string.Empty, this.Name);
                key.SetValue("Name", this.Name);
                key.SetValue("CLSID", this.EngineType.GUID.ToString("B"));
                key.SetValue("AlwaysLoadLocal", 1);

                // The engine is attached to the program it announced, and binds breakpoints set on source lines.
                key.SetValue("Attach", 1);
                key.SetValue("AddressBP", 0);
                key.SetValue("CallstackBP", 1);
                key.SetValue("AutoSelectPriority", 4);
            }
        }

        public override void Unregister(RegistrationContext context)
        {
            context.RemoveKey(this.RegKeyName);
        }
    }
}
