/*
 * Immutable outcome of a publish action: a status plus an error message, with a shared Success
 * instance for the common case.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	public class PublishActionSummary
	{
		/// <summary>
		/// Shared success result whose error message is empty.
		/// </summary>
		public static readonly PublishActionSummary Success = new PublishActionSummary(PublishActionStatus.Success);
					
		/// <summary>
		/// Defaults the message to string.Empty rather than null.
		/// </summary>
		public PublishActionSummary(PublishActionStatus postBuildActionStatus)
			: this(postBuildActionStatus, string.Empty)
		{
		}
			
		public PublishActionSummary(PublishActionStatus postBuildActionStatus, string errorMessage)
		{
			this.ActionStatus = postBuildActionStatus;
			this.ErrorMessage = errorMessage;
		}
			
		public PublishActionStatus ActionStatus
		{
			get;
			private set;
		}

		public string ErrorMessage
		{
			get;
			private set;
		}
	}
}
