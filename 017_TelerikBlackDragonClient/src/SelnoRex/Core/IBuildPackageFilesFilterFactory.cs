/*
 * Produces an initialized files filter for a root reference and a configuration.
 */
using System.Threading.Tasks;

using Telerik.BlackDragon.Common.Filtering;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.SelnoRex.Core
{
    public interface IBuildPackageFilesFilterFactory
    {
        Task<IFilesFilter> Create(FileSystemReference rootReference, string configuration);
    }
}
