/*
 * Script text tied to one module. The module is fixed at construction, while the script text can
 * be replaced at any time.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    internal class DebugDocument : DebugObjectBase, IDocument
    {
        public IModule Module { get; private set; }

        public string Script { get; set; }

        public DebugDocument(IBridgeProcess bridge, IModule module)
            : base(bridge)
        {
            Module = module;
        }
    }
}
