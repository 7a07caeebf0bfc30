/*
 * Callbacks a server operation can call on the client: credential lookup, messages and questions
 * awaited as tasks, and synchronous reporting of subtask progress.
 */
namespace Telerik.BlackDragon.Common.Data.ClientCallback
{
    using System.Threading.Tasks;

    public interface IClientCallback
    {
        Task<CredentialData> PopulateCredentials(string remoteUrl);

        Task ShowMessage(string messageText);

        Task<bool?> ShowQuestion(string questionText);

        void BeginSubtask(string identifier, int overallUnitsCount, double progressWeight);

        void UpdateProgress(int completedUnitsCount);

        void EndSubtask();
    }
}
