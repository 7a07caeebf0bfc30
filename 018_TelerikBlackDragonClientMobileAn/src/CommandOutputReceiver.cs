/*
 * Collects the output of a device shell command, which arrives from the MultiLineReceiver base in
 * batches of lines. Each non-empty line is kept twice: as an entry in Lines and,
 * newline-terminated, at the end of the growing RawOutput text.
 */
using Telerik.BlackDragon.Client.Mobile.MadBee;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class CommandOutputReceiver : MultiLineReceiver
    {
        private readonly List<string> lines;

        public CommandOutputReceiver()
        {
            this.lines = new List<string>();
            this.RawOutput = string.Empty;
        }

        public string RawOutput { get; private set; }

        public IEnumerable<string> Lines
        {
            get { return this.lines; }
        }

        /// <summary>
        /// Empty and null lines are dropped. For a batch {"a", "", "b"}, Lines gains "a" and "b",
        /// and RawOutput gains "a" and "b", each followed by Environment.NewLine.
        /// </summary>
        protected override void ProcessNewLines(string[] lines)
        {
            var builder = new StringBuilder();
            foreach (var line in lines.Where(x => !string.IsNullOrEmpty(x)))
            {
                builder.AppendLine(line);
                this.lines.Add(line);
            }

            // RawOutput is only reassigned when the batch held at least one kept line.
            if (builder.Length > 0)
            {
                this.RawOutput += builder.ToString();
            }
        }
    }
}
