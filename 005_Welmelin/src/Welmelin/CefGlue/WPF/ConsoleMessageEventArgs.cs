/*
 * Carries one browser console message, with its source and line, to event subscribers; Handled is
 * the only property that handlers can set.
 */
using System;

namespace Welmelin.CefGlue.WPF
{
    public class ConsoleMessageEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public string Source { get; private set;}
        public int Line { get; private set; }
        public bool Handled { get; set; }

        public ConsoleMessageEventArgs(string message, string source, int line)
        {
            Message = message;
            Source = source;
            Line = line;
        }
    }
}
