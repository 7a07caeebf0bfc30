/*
 * Fallback translator that does not move spans. A span from an older version is relabelled with
 * the target version and keeps its coordinates and anchoring mode; any other span is returned
 * unchanged.
 */
using System;
namespace Telerik.BlackDragon.Client.Markers.Implementation
{
    public class DefaultVersionedSpanTranslator : Telerik.BlackDragon.Client.Text.IVersionedSpanTranslator
    {
        public Telerik.BlackDragon.Client.Text.VersionedSpan TranslateTo(Telerik.BlackDragon.Client.Text.VersionedSpan versionedSpan, int version)
        {
            if (versionedSpan.VersionNumber < version)
            {
                return new Telerik.BlackDragon.Client.Text.VersionedSpan(versionedSpan.Span, version, versionedSpan.SpanAnchoringMode);
            }

            return versionedSpan;
        }
    }
}
