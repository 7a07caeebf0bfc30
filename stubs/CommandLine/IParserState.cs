// Stand-in for CommandLine.IParserState (command line parser 1.9): the state of the last parse; no caller reads a member.
namespace CommandLine
{
    public interface IParserState
    {
    }
}
