/*
 * Common base that gives each debug object an untyped Data slot and a bridge. The bridge is fixed
 * at construction, and subclasses send their operations through it.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    internal abstract class DebugObjectBase : IDebugObject
    {
        public object Data { get; set; }

        protected IBridgeProcess Bridge { get; private set; }

        protected DebugObjectBase(IBridgeProcess bridge)
        {
            Bridge = bridge;
        }
    }
}
