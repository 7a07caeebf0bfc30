/*
 * The result of a purpose check: either valid, or invalid with an error message.
 */
namespace Telerik.BlackDragon.Client.Security
{
    public class PurposeValidationResult
    {
        public bool IsValid { get; private set; }
        
        public string Error { get; private set; }

        private PurposeValidationResult()
        {
        }

        /// <summary>
        /// This public constructor always produces an invalid result.
        /// </summary>
        public PurposeValidationResult(string error)
        {
            this.IsValid = false;
            this.Error = error;
        }

        /// <summary>
        /// The only valid instance, built through the private constructor.
        /// </summary>
        public static readonly PurposeValidationResult ValidResult = new PurposeValidationResult { IsValid = true };
    }
}
