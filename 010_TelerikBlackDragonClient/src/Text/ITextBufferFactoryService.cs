/*
 * Creates a text buffer filled from the contents of a reader.
 */
using System.IO;

namespace Telerik.BlackDragon.Client.Text
{
    public interface ITextBufferFactoryService
    {
        ITextBuffer CreateTextBuffer(TextReader text);
    }
}
