namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Gets an instance of an Aerial Label Source.
    /// </summary>
    /// <remarks>
    /// For more information please visit 
    /// http://msdn.microsoft.com/en-us/library/bb259838.aspx
    /// </remarks>
    public class BingRestAerialLabelSource : BingRestTileMapSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestAerialLabelSource" /> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingRestAerialLabelSource(string applicationId) :
            base(Controls.Map.MapMode.Aerial, true, applicationId)
        {
        }
    }
}
