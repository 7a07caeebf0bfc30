using CommandLine;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Exposes the BlackDragon application command line arguments.
    /// </summary>
    public interface ICommandLineArguments
    {
        /// <summary>
        /// Gets or sets the last CommandLine parser state.
        /// </summary>
        /// <value>The last CommandLine parser state.</value>
        IParserState LastParserState { get; set; }
    }
}
