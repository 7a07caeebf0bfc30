// Stand-in for MadBee's shell output receivers.
using System;
using System.Text;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    public interface IShellOutputReceiver
    {
        void AddOutput(byte[] data, int offset, int length);

        void Flush();
    }

    /// <summary>
    /// Cuts the output into lines (without their line ends) and hands on each complete line; a
    /// last line without a line end is handed on by Flush.
    /// </summary>
    public abstract class MultiLineReceiver : IShellOutputReceiver
    {
        private readonly Decoder decoder = Encoding.UTF8.GetDecoder();
        private readonly StringBuilder pending = new StringBuilder();

        public void AddOutput(byte[] data, int offset, int length)
        {
            var chars = new char[this.decoder.GetCharCount(data, offset, length)];
            this.decoder.GetChars(data, offset, length, chars, 0);
            this.pending.Append(chars);

            var text = this.pending.ToString();
            int end = text.LastIndexOf('\n');
            if (end >= 0)
            {
                this.pending.Remove(0, end + 1);
                this.ProcessNewLines(Split(text.Substring(0, end)));
            }
        }

        public void Flush()
        {
            if (this.pending.Length > 0)
            {
                var rest = this.pending.ToString();
                this.pending.Clear();
                this.ProcessNewLines(Split(rest));
            }
        }

        protected abstract void ProcessNewLines(string[] lines);

        private static string[] Split(string text)
        {
            var lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].TrimEnd('\r');
            }

            return lines;
        }
    }

    /// <summary>
    /// Reads the answer of "getprop dev.bootcomplete", which is "1" once the device has booted.
    /// </summary>
    public class BootCompleteReceiver : MultiLineReceiver
    {
        public bool IsBootCompleted { get; private set; }

        protected override void ProcessNewLines(string[] lines)
        {
            foreach (var line in lines)
            {
                if (line.Trim() == "1")
                {
                    this.IsBootCompleted = true;
                }
            }
        }
    }
}
