using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Documents
{
    public partial class BinaryDocument
    {
        /// <summary>
        /// A binary document is shown but never edited here, so saving has nothing to write.
        /// </summary>
        protected override Task SaveCore()
        {
            return TaskCompletionSource.CompletedTask;
        }
    }
}
