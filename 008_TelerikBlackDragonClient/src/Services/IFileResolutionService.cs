/*
 * Resolves differences between client and server file versions: shows either side of one
 * difference, takes either side for a set, and lists current differences.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IFileResolutionService
    {
        void ShowClientContents(FileDifference fileReference);
        void ShowServerContents(FileDifference fileReference);

        void TakeClientVersion(IEnumerable<FileDifference> fileReferences);
        void TakeServerVersion(IEnumerable<FileDifference> fileReferences);

        IEnumerable<FileDifference> GetFileDifferences();
    }
}
