/*
 * Replaces several spans with the same text by pairing each span with that text and delegating to
 * the buffer's own ReplaceAll.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.Text
{
    public static class TextBufferExtensions
    {
        public static void ReplaceAll(this ITextBuffer buffer, IEnumerable<TextSpan> spans, string text)
        {
            buffer.ReplaceAll(spans.Select(span => new KeyValuePair<TextSpan, string>(span, text)));
        }
    }
}
