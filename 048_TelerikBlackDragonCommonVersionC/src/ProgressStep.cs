/*
 * Immutable pair of a display name and a weight that ClientProgressMonitor passes to BeginSubtask
 * as the subtask's name and its share of the whole. The weights in each ClientProgressProvider
 * table add up to 1.0.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    public class ProgressStep
    {
        private readonly string taskIdentifier;
        private readonly double progressWeight;

        public string TaskIdentifier
        {
            get
            {
                return this.taskIdentifier;
            }
        }

        public double ProgressWeight
        {
            get
            {
                return this.progressWeight;
            }
        }

        public ProgressStep(string taskIdentifier, double progressWeight)
        {
            this.taskIdentifier = taskIdentifier;
            this.progressWeight = progressWeight;
        }
    }
}
