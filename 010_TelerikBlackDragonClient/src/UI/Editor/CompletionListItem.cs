/*
 * Completion entry with display text, a description and an image stored as a string.
 */
namespace Telerik.BlackDragon.Client.UI.Editor
{
    public class CompletionListItem
    {
        public string Text { get; set; }
        public string Description { get; set; }

        public string Image { get; set; }
    }
}
