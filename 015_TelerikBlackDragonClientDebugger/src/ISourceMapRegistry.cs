/*
 * Looks up source maps by file path, with a cache that can be cleared.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public interface ISourceMapRegistry
    {
        bool TryGetSourceMap(string filePath, out SourceMapFile sourceMap);

        void ClearCache();
    }
}
