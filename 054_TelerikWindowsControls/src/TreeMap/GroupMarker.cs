namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Marks TreeMapItems as group items.
    /// All items with the same marker for group level are replaced
    /// with the same TreeMapItem as visual item in the visual tree to reduce total number of items.
    /// </summary>
    internal sealed class GroupMarker : MarkerBase
    {
        /// <summary>
        /// Leaf items use level -1 and have no group item.
        /// </summary>
        public const int LeafLevel = -1;
        /// <summary>
        /// The root uses level 0 and has its own group item.
        /// </summary>
        public const int RootLevel = 0;
        
        private GroupMarker(int groupLevel)
        {
            this.GroupLevel = groupLevel;
        }

        #region Properties

        public int GroupLevel
        {
            get;
            private set;
        }

        public bool IsGroupLevelSet
        {
            get
            {
                // int.MinValue means that no level has been set. None of the factories here
                // produce it.
                return this.GroupLevel != int.MinValue;
            }
        }

        #endregion

        #region Factory

        /// <summary>
        /// Creates a GroupMarker applicable to the root item.
        /// </summary>
        /// <returns>A marker with GroupLevel with value equal to <see cref="RootLevel"/>.</returns>
        public static GroupMarker CreateRootGroupMarker()
        {
            var marker = new GroupMarker(RootLevel); // group marker for root is in hard-coded level -> 0 (0 is the root item level, also has group item)
            return marker;
        }

        /// <summary>
        /// Creates a GroupMarker with specific group level.
        /// </summary>
        /// <param name="groupLevel">The group level, for which the marker will be created.</param>
        /// <returns>A marker with GroupLevel with specified value.</returns>
        public static GroupMarker CreateGroupMarker(int groupLevel)
        {
            var marker = new GroupMarker(groupLevel);
            return marker;
        }

        /// <summary>
        /// Creates a GroupMarker with leaf-level group level.
        /// </summary>
        /// <returns>A marker with GroupLevel with value equal to <see cref="LeafLevel"/>.</returns>
        public static GroupMarker CreateLeafGroupMarker()
        {
            var marker = new GroupMarker(GroupMarker.LeafLevel); // group marker for leaf is in hard-coded level -> -1 (-1 is leaf item, leaf item has no group item)
            return marker;
        }

        #endregion
    }
}
