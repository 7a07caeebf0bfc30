namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Gets an instance of an Aerial Source.
    /// </summary>
    /// <remarks>
    /// For more information please visit 
    /// http://msdn.microsoft.com/en-us/library/bb259838.aspx
    /// </remarks>
    public class BingRestAerialSource : BingRestTileMapSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestAerialSource" /> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingRestAerialSource(string applicationId) :
            base(Controls.Map.MapMode.Aerial, false, applicationId)
        {
        }
    }
}
