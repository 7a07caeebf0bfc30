namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Client.Core;

    /// <summary>
    /// Provides additional methods for the <see cref="IMessageDisplayService"/> interface.
    /// </summary>
    public static class MessageDisplayServiceExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Warnings offer Yes, No and Cancel so the user can choose to go on; any other type offers
        /// only OK. Pair with IsMessageAccepted(result, validationResultInfo) to read the answer. A
        /// null validationResultInfo throws NullReferenceException.
        /// </summary>
        public static Task<MessageBoxResult> ShowMessage(this IMessageDisplayService service, ValidationResultInfo validationResultInfo, string title)
        {
            var buttons = validationResultInfo.Type == ValidationResultType.Warning ? MessageBoxButton.YesNoCancel : MessageBoxButton.OK;
            var icon = validationResultInfo.Type == ValidationResultType.Warning ? 
                NotificationImage.Warning : 
                NotificationImage.Information;
            // No information URL, state or owner, and an empty item list rather than null.
            return service.ShowMessage(validationResultInfo.Message, title, null, Enumerable.Empty<string>(), buttons, icon, null, null);
        }

        /// <summary>
        /// Shows a messagebox according to the given parameters and listens for the user's response.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="message"> The message to display. </param>
        /// <param name="caption"> The caption of the dialog. </param>
        /// <param name="button"> The buttons of the dialog. </param>
        /// <param name="image"> The image of the dialog. </param>
        /// <returns> A task that gets the user's response afterwards. </returns>
        public static Task<MessageBoxResult> ShowMessage(
            this IMessageDisplayService service, string message, string caption, MessageBoxButton button, NotificationImage image)
        {
            // Items is an empty sequence, never null, so the service gets something to enumerate.
            return service.ShowMessage(message, caption, null, Enumerable.Empty<string>(), button, image, null, null);
        }

        /// <summary>
        /// Shows a messagebox according to the given parameters and listens for the user's response.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="message"> The message to display. </param>
        /// <param name="caption"> The caption of the dialog. </param>
        /// <param name="informationUrl"> The informationUrl of the dialog. </param>
        /// <param name="button"> The buttons of the dialog. </param>
        /// <param name="image"> The image of the dialog. </param>
        /// <returns> A task that gets the user's response afterwards. </returns>
        public static Task<MessageBoxResult> ShowMessage(
            this IMessageDisplayService service, string message, string caption, string informationUrl, MessageBoxButton button, NotificationImage image)
        {
            // Same as the overload without informationUrl, except the URL is forwarded as given.
            return service.ShowMessage(message, caption, informationUrl, Enumerable.Empty<string>(), button, image, null, null);
        }

        /// <summary>
        /// Shows a messagebox according to the given parameters and listens for the user's response.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="message"> The message to display. </param>
        /// <param name="caption"> The caption of the dialog. </param>
        /// <param name="items"> The list of items that will be displayed. </param>
        /// <param name="button"> The buttons of the dialog. </param>
        /// <param name="image"> The image of the dialog. </param>
        /// <returns> A task that gets the user's response afterwards. </returns>
        public static Task<MessageBoxResult> ShowMessage(
            this IMessageDisplayService service, string message, string caption, IEnumerable<string> items, MessageBoxButton button, NotificationImage image)
        {
            // Items are forwarded as given and may be null, unlike the overloads that pass an
            // empty sequence.
            return service.ShowMessage(message, caption, null, items, button, image, null, null);
        }

        /// <summary>
        /// Shows a messagebox without an image, with OK unless other buttons are given, and listens for the user's response.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="message"> The message to display. </param>
        /// <param name="caption"> The caption of the dialog. </param>
        /// <param name="messageBoxButtons"> The buttons of the dialog. </param>
        /// <returns> A task that gets the user's response afterwards. </returns>
        public static Task<MessageBoxResult> ShowMessage(
            this IMessageDisplayService service, string message, string caption, MessageBoxButton messageBoxButtons = MessageBoxButton.OK)
        {
            return service.ShowMessage(message, caption, messageBoxButtons, NotificationImage.None);
        }

        /// <summary>
        /// Shows an error messagebox with the provided message and caption and listens for the user's response.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="message"> The message to display. </param>
        /// <param name="caption"> The caption of the dialog. </param>
        /// <returns> A task that gets the user's response afterwards. </returns>
        public static Task<MessageBoxResult> ShowErrorMessage(this IMessageDisplayService service, string message, string caption)
        {
            // Only OK is offered, so the result carries no real choice.
            return service.ShowMessage(message, caption, MessageBoxButton.OK, NotificationImage.Error);
        }

        /// <summary>
        /// Shows an error messagebox with the provided message and caption and listens for the user's response.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="message"> The message to display. </param>
        /// <param name="caption"> The caption of the dialog. </param>
        /// <param name="informationUrl"> The informationUrl of the dialog. </param>
        /// <returns> A task that gets the user's response afterwards. </returns>
        public static Task<MessageBoxResult> ShowErrorMessage(this IMessageDisplayService service, string message, string caption, string informationUrl)
        {
            // Same as the two-argument ShowErrorMessage, with informationUrl forwarded.
            return service.ShowMessage(message, caption, informationUrl, MessageBoxButton.OK, NotificationImage.Error);
        }

        /// <summary>
        /// Shows a messagebox according to the given data and listens for the user's response.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="message"> The message to display. </param>
        /// <param name="caption"> The caption of the dialog. </param>
        /// <param name="informationUrl"> The informationUrl of the dialog. </param>
        /// <param name="items"> The list of items that will be displayed. </param>
        /// <param name="button"> The buttons of the dialog. </param>
        /// <param name="image"> The image of the dialog. </param>
        /// <param name="state"> The state of the message. </param>
        /// <param name="owner"> The owner of the message. </param>
        /// <returns> A task that gets the user's response afterwards. </returns>
        public static Task<MessageBoxResult> ShowMessage(
            this IMessageDisplayService service, 
            string message, 
            string caption, 
            string informationUrl,
            IEnumerable<string> items, 
            MessageBoxButton button, 
            NotificationImage image, 
            object state, 
            object owner)
        {
            // Every ShowMessage overload ends here, so a new MessageBoxData field only needs to be
            // set in this place.
            var messageData = new MessageBoxData
            {
                Message = message, 
                InformationUrl = informationUrl,
                Caption = caption, 
                Items = items, 
                Button = button, 
                Image = image, 
                State = state, 
                Owner = owner
            };
            return service.ShowMessage(messageData);
        }

        /// <summary>
        /// Indicates whether the provided response is successful.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="messageResult"> The response to verify. </param>
        /// <returns> Indication whether the provided message result indicates success. </returns>
        public static bool IsMessageAccepted(this IMessageDisplayService service, MessageBoxResult messageResult)
        {
            // Only OK and Yes count as acceptance; No, Cancel and every other result count as
            // rejection.
            return messageResult == MessageBoxResult.OK || messageResult == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Indicates whether the provided response is successful.
        /// </summary>
        /// <param name="service"> The service to process. </param>
        /// <param name="messageResult"> The response to verify. </param>
        /// <returns> Indication whether the provided message result indicates success. </returns>
        public static bool IsMessageAccepted(this IMessageDisplayService service, MessageBoxResult messageResult, ValidationResultInfo validationResultInfo)
        {
            // Only warnings depend on the user's answer. Errors are rejected whatever was clicked,
            // and any other type is accepted even on Cancel. For example, Warning with No gives
            // false, Error with OK gives false, and Information with Cancel gives true.
            switch (validationResultInfo.Type)
            {
                case ValidationResultType.Warning:
                    return service.IsMessageAccepted(messageResult);
                case ValidationResultType.Error:
                    return false;
                default:
                    return true;
            }
        }

        #endregion
    }
}
