namespace Telerik.BlackDragon.Common.Helpers
{
    /// <summary>
    /// Whether an item may be added to a project's tree; on failure, why.
    /// </summary>
    public class AddItemResult
    {
        public static readonly AddItemResult Success = new AddItemResult(null, null);

        public AddItemResult(string errorId, string errorMessage)
        {
            this.ErrorId = errorId;
            this.ErrorMessage = errorMessage;
        }

        public string ErrorId { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool IsSuccess()
        {
            return this.ErrorMessage == null;
        }
    }
}
