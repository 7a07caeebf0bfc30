/*
 * Search options for ITextBuffer.FindAll: the pattern, plus case, whole-word and
 * regular-expression switches.
 */
namespace Telerik.BlackDragon.Client.Text
{
    public interface ITextFindSettings
    {
        string SearchPattern { get; }
        bool MatchCase { get; }
        bool MatchWholeWord { get; }
        bool UseRegularExpression { get; }
    }
}
