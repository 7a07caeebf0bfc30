/*
 * Event data for one browser console message, with its source and line number. The values are set
 * once in the constructor.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System;

    public class ConsoleMessageEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public string Source { get; private set; }

        public int Line { get; private set; }

        public ConsoleMessageEventArgs(string message, string source, int line)
        {
            this.Message = message;
            this.Source = source;
            this.Line = line;
        }
    }
}
