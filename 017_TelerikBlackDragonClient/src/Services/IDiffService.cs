/*
 * Compares two labelled files and closes the diff views that were opened.
 */
namespace Telerik.BlackDragon.Client.Services
{
    public interface IDiffService
    {
        bool CanDiff { get; }

        void DiffFiles(string leftFilePath, string rightFilePath, string leftLabel, string rightLabel);
        void CloseAllActiveDiffViews();
    }
}
