namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Marks TreeMapItems as node items.
    /// Items with in the same type cannot be merged.
    /// </summary>
    internal sealed class NodeMarker : MarkerBase
    {
        private NodeMarker(string typeName)
        {
            this.TypeName = typeName;
        }

        #region Properties

        internal string TypeName
        {
            get;
            set;
        }

        #endregion

        #region Factory

        public static NodeMarker CreateRootItemMarker()
        {
            // An empty type name marks the root item, so the root never shares a marker type with
            // a named definition.
            var marker = new NodeMarker(string.Empty);
            return marker;
        }

        public static NodeMarker CreateNodeItemMarker(string typeName)
        {
            var marker = new NodeMarker(typeName);
            return marker;
        }

        #endregion
    }
}
