/*
 * Represents a publish validation outcome as one of three states. A message is carried only for
 * failures and warnings, and because the constructor is private, instances come only from the
 * static factories.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
	public class PublishValidatorResult
	{
		public enum ValidatorResult
		{
			Success,
			Fail,
			Warning
		}

		public ValidatorResult Result { get; private set; }

		/// <summary>
		/// Stays null for results built by Success().
		/// </summary>
		public string ErrorMessage { get; private set; }

		private PublishValidatorResult()
		{
		}

		public static PublishValidatorResult Success()
		{
			return new PublishValidatorResult { Result = ValidatorResult.Success };
		}

		public static PublishValidatorResult Fail(string message)
		{
			return new PublishValidatorResult { ErrorMessage = message, Result = ValidatorResult.Fail };
		}

		public static PublishValidatorResult Warning(string message)
		{
			return new PublishValidatorResult { ErrorMessage = message, Result = ValidatorResult.Warning };
		}
	}
}
