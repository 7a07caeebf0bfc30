/*
 * Registry of span translators keyed by file: register, remove and look up the translator used for
 * a file.
 */
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Text
{
    public interface IVersionedSpanTranslatorProvider
    {
        void RegisterFileTranslator(FileSystemReference file, IVersionedSpanTranslator translator);

        void UnregisterFileTranslator(FileSystemReference file);

        IVersionedSpanTranslator GetTranslator(FileSystemReference file);
    }
}
