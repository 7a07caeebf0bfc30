/*
 * A loaded module's id, names and load order, paired with one document that the constructor
 * creates.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    internal class DebugModule : DebugObjectBase, IModule
    {
        public string Id { get; set; }
        
        public string FullName { get; set; }

        public string ShortName { get; set; }

        public int LoadOrder { get; set; }

        public IDocument Document { get; private set; }

        public DebugModule(IBridgeProcess bridge)
            : base(bridge)
        {
            // Passing this gives the document a back-reference to its module before any other
            // property is set.
            Document = new DebugDocument(bridge, this);
        }
    }
}
