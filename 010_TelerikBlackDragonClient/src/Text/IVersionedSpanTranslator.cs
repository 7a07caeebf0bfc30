/*
 * Maps a span recorded at one buffer version onto another version.
 */
namespace Telerik.BlackDragon.Client.Text
{
    public interface IVersionedSpanTranslator
    {
        VersionedSpan TranslateTo(VersionedSpan versionedSpan, int version);
    }
}
