/*
 * The result of checking whether an item can be added: an error text and the document item it
 * clashes with. The shared Successful instance marks success.
 */
namespace Telerik.BlackDragon.Client.Project
{
    public class AddingProjectItemValidationResult
    {
        public AddingProjectItemValidationResult(
            string error,
            IDocumentItem conflictingItem)
        {
            this.Error = error;
            this.ConflictingItem = conflictingItem;
        }

        public static readonly AddingProjectItemValidationResult Successful = 
            new AddingProjectItemValidationResult(null, null);

        public string Error { get; private set; }

        public IDocumentItem ConflictingItem { get; private set; }

        public bool IsSuccessful()
        {
            // This compares references, so a separately built result with two nulls does not count
            // as successful.
            return this == Successful;
        }
    }
}
