/*
 * Lets callers set the status bar text or clear it.
 */
namespace Telerik.BlackDragon.Client.Services
{
    public interface IStatusBarService
    {
        void SetText(string text);

        void Clear();
    }
}
