namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Bird's-eye source with labels shown.
    /// </summary>
    public class BingMapBirdsEyeLabelSource : BingMapBirdsEyeSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BingMapBirdsEyeLabelSource"/> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingMapBirdsEyeLabelSource(string applicationId)
            : base(true, applicationId)
        {
        }
    }
}
