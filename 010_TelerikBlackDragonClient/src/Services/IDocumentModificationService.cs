/*
 * Asynchronously replaces the text in a span of a referenced file, reporting success as a bool.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Text;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IDocumentModificationService
    {
        Task<bool> TryUpdateDocumentAsync(FileSystemReference reference, TextSpan span, string newText);
    }
}
