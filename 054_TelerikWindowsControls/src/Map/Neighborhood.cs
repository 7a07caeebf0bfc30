namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// A neighbourhood is a specific area inside a parent area having a distinctive identity, e.g. AirlieBeach, MissionBeach.
    /// </summary>
    public class Neighborhood
    {
        /// <summary>
        /// Gets or sets the name of the city.
        /// </summary>
        /// <value>The name of the city.</value>
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the Id of the neighbourhood.
        /// </summary>
        /// <value>The Id.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the neighbourhood.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
    }
}
