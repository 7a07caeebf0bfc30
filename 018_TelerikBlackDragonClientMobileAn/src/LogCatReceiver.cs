/*
 * Turns Android logcat entries into mobile log events. The constructor subscribes to the LogCat's
 * ReceivedLog event. Each entry is then offered in turn to handlers for the web console, chromium
 * and NativeScriptTagName tags, and the first one that matches supplies the message that is
 * raised. Entries with no tag fall back to a case-insensitive search of the raw text for any
 * console tag name. Dispose removes the subscription, which otherwise keeps the receiver attached
 * to the LogCat.
 */
using System;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.MadBee;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    public class LogCatReceiver : LogReceiverBase
    {
        public const string ApplicationsModifiedTag = "ApplicationsChanged";
        private const string WebConsoleTagName = "Web Console";
        private const string ChromiumConsoleTagName = "chromium";
        /// <summary>
        /// The trailing spaces are part of the tag, because the handler compares it with Tag using
        /// exact equality; trimming them would stop these entries from matching.
        /// </summary>
        private const string NativeScriptTagName = "JS      ";
        private const string LiveSyncFilepathPrefix = "file:///data/data/";

        /// <summary>
        /// Order matters for the untagged fallback, because the first tag found in the raw text is
        /// the one reported.
        /// </summary>
        public static string[] AllConsoleTags = new[]
        {
            WebConsoleTagName,
            ChromiumConsoleTagName,
            NativeScriptTagName
        };

        private readonly LogCat logCat;
        private readonly IDevice device;

        public LogCatReceiver(IDevice device, LogCat logCat)
        {
            this.device = device;
            this.logCat = logCat;

            this.logCat.ReceivedLog += this.OnLogCatLogReceived;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.logCat.ReceivedLog -= this.OnLogCatLogReceived;
            }

            base.Dispose(disposing);
        }

        private void OnLogCatLogReceived(object sender, LogCatEventArgs e)
        {
            string message;

            // Each handler claims an entry only by an exact tag match, so at most one returns
            // true, and message holds that handler's result.
            if (TryHandleWebConsoleOutput(e.Log, out message) ||
                TryHandleChromiumOutput(e.Log, out message) ||
                TryHandleNativeScriptOutput(e.Log, out message))
            {
                this.RaiseLogReceived(new MobileLogEventArgs(device, message, e.Log.Tag));
            }
            else if(e.Log.Tag == null) //fallback output check for locale console tag names
            {
                // This runs only when no handler claimed the entry and Tag is null. The raw line
                // is forwarded unchanged with the first console tag it contains; for example, raw
                // text containing "chromium" is reported under "chromium". Entries with a non-null
                // but unrecognised tag are dropped.
                var matchedTag = AllConsoleTags.Where(tag => e.Log.Raw.Contains(tag, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (matchedTag != null)
                {
                    this.RaiseLogReceived(new MobileLogEventArgs(device, e.Log.Raw, matchedTag));
                }
            }
        }

        private static bool TryHandleWebConsoleOutput(LogMessage log, out string message)
        {
            message = null;
            var isWebConsoleOutput = log.Tag == WebConsoleTagName;
            if (isWebConsoleOutput)
            {
                var uriIndex = log.Message.LastIndexOf(" at file:///");
                if (uriIndex != -1)
                {
                    var filepath = log.Message.Substring(uriIndex + 4);
                    var content = log.Message.Substring(0, uriIndex);
                    message = string.Format("\"{0}\" at file: {1}", content, TrimLiveSyncFilepath(filepath));
                }
                else
                {
                    message = log.Message;
                }
            }
            return isWebConsoleOutput;
        }

        private static bool TryHandleChromiumOutput(LogMessage log, out string message)
        {
            message = null;
            var isChromiumOutput = log.Tag == ChromiumConsoleTagName;
            if (isChromiumOutput)
            {
                //Example Chromium output to parse:
                // (<devicetag>) [INFO:CONSOLE(2)] "Custom message from alert", source: file:///data/data/com.telerik.MyApplication/files/12590FAA-5EDD-4B12-856D-F52A0A1599F2/app/mobileapp/index.html (2)
                var match = System.Text.RegularExpressions.Regex.Match(log.Message, @"\[INFO:CONSOLE\(\d*\)\] (?<message>.*), source: (?<file>.*)");

                var contentGroup = match.Groups["message"];
                var fileGroup = match.Groups["file"];

                if (match.Success && contentGroup.Success && fileGroup.Success)
                {
                    message = string.Format("{0} at file: {1}",
                        contentGroup.Value,
                        TrimLiveSyncFilepath(fileGroup.Value));
                }
                else
                {
                    message = log.Message;
                }
            }
            return isChromiumOutput;
        }

        private static bool TryHandleNativeScriptOutput(LogMessage log, out string message)
        {
            message = null;
            var isNativeScriptOutput = log.Tag == NativeScriptTagName;
            if (isNativeScriptOutput)
            {
                message = log.Message;
            }
            return isNativeScriptOutput;
        }

        private static string TrimLiveSyncFilepath(string filepath)
        {
            // Only paths under the app data prefix that contain the GUID segment are shortened,
            // keeping just the text after the GUID and one separator character. For example, the
            // sample path above becomes "app/mobileapp/index.html (2)". Any other path is returned
            // unchanged.
            if (filepath.StartsWith(LiveSyncFilepathPrefix) && 
                /* Hardcoded GUID from Cordova platform files as de-facto standard. */
                filepath.Contains("12590FAA-5EDD-4B12-856D-F52A0A1599F2")) 
            {
                var appGuidIndex = filepath.IndexOf("12590FAA-5EDD-4B12-856D-F52A0A1599F2");
                return filepath.Substring(appGuidIndex + "12590FAA-5EDD-4B12-856D-F52A0A1599F2".Length + 1);
            }
            return filepath;
        }
    }
}
