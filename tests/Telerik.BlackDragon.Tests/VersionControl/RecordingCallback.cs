/*
 * Fake client callback for the version control tests: each method adds one line of text to Calls
 * and returns the preset Credentials or Answer at once as a completed task. The tests compare
 * Calls against exact strings, so the formats here must match their assertions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.ClientCallback;

namespace Telerik.BlackDragon.Tests.VersionControl
{
    /// <summary>
    /// A client that answers with set values and writes down what it is told.
    /// </summary>
    internal class RecordingCallback : IClientCallback
    {
        /// <summary>
        /// Left null, the prompt returns null, which the credentials tests expect to count as
        /// dismissed.
        /// </summary>
        public CredentialData Credentials { get; set; }

        /// <summary>
        /// Null means the question was dismissed; true or false is an answer.
        /// </summary>
        public bool? Answer { get; set; }

        public List<string> Calls { get; } = new List<string>();

        public Task<CredentialData> PopulateCredentials(string remoteUrl)
        {
            this.Calls.Add("credentials " + remoteUrl);
            return Task.FromResult(this.Credentials);
        }

        public Task ShowMessage(string messageText)
        {
            this.Calls.Add("message " + messageText);
            // FromResult(0) gives a task that has already completed.
            return Task.FromResult(0);
        }

        public Task<bool?> ShowQuestion(string questionText)
        {
            this.Calls.Add("question " + questionText);
            return Task.FromResult(this.Answer);
        }

        public void BeginSubtask(string identifier, int overallUnitsCount, double progressWeight)
        {
            // Interpolation formats the weight with the current culture; with a point as
            // separator, "Counting objects", 10 units and weight 0.1 give "begin Counting objects
            // 10 0.1".
            this.Calls.Add($"begin {identifier} {overallUnitsCount} {progressWeight}");
        }

        public void UpdateProgress(int completedUnitsCount)
        {
            this.Calls.Add("update " + completedUnitsCount);
        }

        public void EndSubtask()
        {
            this.Calls.Add("end");
        }
    }
}
