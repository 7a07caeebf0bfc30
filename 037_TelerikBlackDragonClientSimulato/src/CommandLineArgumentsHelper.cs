using System.Collections.Generic;
using System.Linq;
using CommandLine;
using CommandLine.Text;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// Fills command line arguments objects from the program's arguments.
    /// </summary>
    public static class CommandLineArgumentsHelper
    {
        /// <summary>
        /// The first item of args is the program's path, as Environment.GetCommandLineArgs gives it.
        /// Options that no property takes are ignored; a malformed value fails the parse, and the
        /// error message tells each fault on a line of its own.
        /// </summary>
        public static bool TryParseArguments<T>(IList<string> args, T arguments, out string errorMessage) where T : class, new()
        {
            using (var parser = new Parser(settings =>
            {
                settings.IgnoreUnknownArguments = true;
                settings.CaseInsensitiveEnumValues = true;
                settings.HelpWriter = null;
            }))
            {
                var result = parser.ParseArguments(() => arguments, args.Skip(1));
                var notParsed = result as NotParsed<T>;
                if (notParsed == null)
                {
                    errorMessage = null;
                    return true;
                }

                var sentences = SentenceBuilder.Create();
                errorMessage = string.Join("\n", notParsed.Errors.Select(sentences.FormatError).Where(x => x.Length > 0));
                return false;
            }
        }
    }
}
