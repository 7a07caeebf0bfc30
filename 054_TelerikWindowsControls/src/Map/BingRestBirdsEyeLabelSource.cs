namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Gets an instance of an TileMap Source.
    /// </summary>
    /// <remarks>
    /// For more information please visit
    /// http://msdn.microsoft.com/en-us/library/bb299173.aspx
    /// </remarks>
    public class BingRestBirdsEyeLabelSource : BingRestBirdsEyeSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestBirdsEyeLabelSource" /> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingRestBirdsEyeLabelSource(string applicationId) :
            base(true, applicationId)
        {
        }
    }
}
