/*
 * Indentation provider for a set of file extensions. It returns a nullable indentation for a span
 * of a buffer, so it can give no answer.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Text;

namespace Telerik.BlackDragon.Client.Documents
{
    public interface ISmartIndenter
    {
        IEnumerable<string> FileExtensions { get; }

        int? GetDesiredIndentation(ITextBuffer textBuffer, TextSpan textSpan);
    }
}
