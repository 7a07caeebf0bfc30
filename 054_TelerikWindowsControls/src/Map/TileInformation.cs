namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Contains information about tile positioning.
    /// </summary>
    internal struct TileInformation
    {
        /// <summary>
        /// Gets or sets the X position.
        /// </summary>
        /// <value>The X position.</value>
        public int X { get; set; }

        /// <summary>
        /// Gets or sets the Y position.
        /// </summary>
        /// <value>The Y position.</value>
        public int Y { get; set; }

        /// <summary>
        /// Gets or sets in which layer does the tile reside.
        /// </summary>
        /// <value>The layer.</value>
        public int Layer { get; set; }
    }
}
