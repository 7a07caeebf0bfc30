/*
 * Helpers that format text or add a newline before handing one string to IOutputWriter.Write.
 */
using System;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client
{
    public static class OutputWriterExtensions
    {
        public static void Write(this IOutputWriter writer, string format, params object[] values)
        {
            string text = String.Format(format, values);
            writer.Write(text);
        }

        public static void WriteLine(this IOutputWriter writer, string text)
        {
            writer.Write(text + Environment.NewLine);
        }

        public static void WriteLine(this IOutputWriter writer, string format, params object[] values)
        {
            // The newline is appended to the format string, so it goes through String.Format too;
            // for example, format "{0}" with value 5 writes "5" and a newline.
            writer.Write(format + Environment.NewLine, values);
        }
    }
}
