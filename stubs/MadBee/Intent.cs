// Stand-in for MadBee's Intent: broadcasts and activity starts through the device's activity manager (am).
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    /// <summary>
    /// The result code and data a receiver set, or -1 and what am printed when a broadcast got no
    /// result.
    /// </summary>
    public class IntentResult
    {
        public IntentResult(int code, string data)
        {
            this.Code = code;
            this.Data = data;
        }

        public int Code { get; private set; }

        public string Data { get; private set; }
    }

    public class Intent
    {
        private static readonly Regex broadcastResult = new Regex("result=(-?\\d+)(?:, data=\"(.*)\")?", RegexOptions.Singleline);
        private readonly IDevice device;

        public Intent(IDevice device)
        {
            this.device = device;
            this.ExtraStringValues = new Dictionary<string, string>();
            this.ExtraBooleanValues = new Dictionary<string, bool>();
        }

        public string Action { get; set; }

        /// <summary>
        /// The package the intent is sent to.
        /// </summary>
        public string Component { get; set; }

        public IDictionary<string, string> ExtraStringValues { get; private set; }

        public IDictionary<string, bool> ExtraBooleanValues { get; private set; }

        /// <summary>
        /// am prints "Broadcast completed: result=CODE, data="DATA"".
        /// </summary>
        public IntentResult SendBroadcast()
        {
            var output = this.Run("am broadcast" + this.Arguments());
            var match = broadcastResult.Match(output);
            if (!match.Success)
            {
                return new IntentResult(-1, output.Trim());
            }

            return new IntentResult(int.Parse(match.Groups[1].Value), match.Groups[2].Success ? match.Groups[2].Value : null);
        }

        public Task<IntentResult> SendBroadcastAsync()
        {
            return Task.Run(() => this.SendBroadcast());
        }

        /// <summary>
        /// Starts the activity of the component's package; a relative name (".Name") is taken
        /// within the package. am reports a failure on a line starting with "Error", which fails
        /// the task with an AdbException.
        /// </summary>
        public Task<IntentResult> StartActivityAsync(string activity)
        {
            return Task.Run(() =>
            {
                var output = this.Run(string.Format("am start -n {0}/{1}", this.Component, activity) + this.Arguments());
                var error = output.Split('\n').FirstOrDefault(line => line.StartsWith("Error"));
                if (error != null)
                {
                    throw new AdbException(error.Trim());
                }

                return new IntentResult(0, null);
            });
        }

        private string Arguments()
        {
            var arguments = new StringBuilder();
            if (!string.IsNullOrEmpty(this.Action))
            {
                arguments.Append(" -a ").Append(FileSystem.Quote(this.Action));
            }

            foreach (var extra in this.ExtraStringValues)
            {
                arguments.AppendFormat(" --es {0} {1}", FileSystem.Quote(extra.Key), FileSystem.Quote(extra.Value ?? string.Empty));
            }

            foreach (var extra in this.ExtraBooleanValues)
            {
                arguments.AppendFormat(" --ez {0} {1}", FileSystem.Quote(extra.Key), extra.Value ? "true" : "false");
            }

            return arguments.ToString();
        }

        private string Run(string command)
        {
            var receiver = new TextReceiver();
            this.device.ExecuteShellCommand(command, receiver);
            return receiver.Text.ToString();
        }

        private class TextReceiver : MultiLineReceiver
        {
            public readonly StringBuilder Text = new StringBuilder();

            protected override void ProcessNewLines(string[] lines)
            {
                foreach (var line in lines)
                {
                    this.Text.Append(line).Append('\n');
                }
            }
        }
    }
}
