/*
 * Supplies Git credentials and prompt answers to NGit by passing each request to a client
 * callback. When NGit calls Get, the code first fills the username and password from the callback,
 * and only if that succeeds does it show the yes/no questions and informational messages. If the
 * user dismisses a prompt, or a callback throws OperationCanceledException, the shared
 * cancellation source is cancelled and Get returns false.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using NGit.Transport;
    using Telerik.BlackDragon.Common.Data.ClientCallback;

    public class InteractiveCredentialsProvider : CredentialsProvider
    {
        private readonly IClientCallback clientCallback;
        /// <summary>
        /// Owned by the caller and cancelled from here, so the operation that started
        /// authentication can stop once the user declines.
        /// </summary>
        private readonly CancellationTokenSource cancellationSource;

        public InteractiveCredentialsProvider(IClientCallback clientCallback, CancellationTokenSource cancellationSource)
        {
            this.clientCallback = clientCallback;
            this.cancellationSource = cancellationSource;
        }

        public override bool IsInteractive() => true;

        public override bool Supports(params CredentialItem[] credentialItems) => true;

        /// <summary>
        /// NGit calls this synchronously, so the thread blocks on Result until every callback
        /// prompt has been answered.
        /// </summary>
        public override bool Get(URIish remoteUri, params CredentialItem[] credentialItems)
        {
            var task = this.GetCredentialsAsync(remoteUri, credentialItems);

            return task.Result;
        }

        private async Task<bool> GetCredentialsAsync(URIish remoteUri, IEnumerable<CredentialItem> credentialItems)
        {
            try
            {
                // Questions and messages are shown only after the credential step reports success,
                // so a declined login never reaches them.
                var credentialUpdated = await this.PopulateCredentialsAsync(remoteUri, credentialItems);
                if (credentialUpdated)
                {
                    var messagesShown = await this.ShowMessagesAsync(credentialItems);
                    return messagesShown;
                }

                return false;
            }
            catch (System.OperationCanceledException)
            {
                // Cancellation from any callback is turned into a false result plus a cancelled
                // source, so it does not propagate to NGit.
                this.cancellationSource.Cancel();
                return false;
            }
        }

        private async Task<bool> PopulateCredentialsAsync(URIish remoteUri, IEnumerable<CredentialItem> credentialItems)
        {
            var usernameItem = credentialItems.OfType<CredentialItem.Username>().FirstOrDefault();
            var passwordItem = credentialItems.OfType<CredentialItem.Password>().FirstOrDefault();

            // If the request lacks either item, the callback is skipped and true is returned. For
            // example, a request holding only a YesNoType goes straight to the questions.
            if (usernameItem != null && passwordItem != null)
            {
                return await this.PopulateCredentialsAsync(remoteUri, usernameItem, passwordItem);
            }

            return true;
        }

        private async Task<bool> PopulateCredentialsAsync(URIish remoteUri, CredentialItem.Username usernameItem, CredentialItem.Password passwordItem)
        {
            var remoteUriValue = remoteUri.ToString();
            var credentials = await this.clientCallback.PopulateCredentials(remoteUriValue);

            // A null reply means the user declined to give credentials.
            if (credentials != null)
            {
                usernameItem.SetValue(credentials.Username);
                // NGit's password item takes a char array, so the string is converted.
                passwordItem.SetValue(credentials.Password.ToCharArray());

                return true;
            }

            this.cancellationSource.Cancel();
            return false;
        }

        private async Task<bool> ShowMessagesAsync(IEnumerable<CredentialItem> credentialItems)
        {
            foreach (var credentialItem in credentialItems)
            {
                // Items that are neither questions nor messages, including the username and
                // password already filled, are skipped.
                if (credentialItem is CredentialItem.YesNoType)
                {
                    var continueAuthentication = await this.ShowQuestionAsync((CredentialItem.YesNoType)credentialItem);
                    if (!continueAuthentication)
                    {
                        return false;
                    }
                }
                else if (credentialItem is CredentialItem.InformationalMessage)
                {
                    await this.ShowMessageAsync((CredentialItem.InformationalMessage)credentialItem);
                }
            }

            return true;
        }

        private async Task<bool> ShowQuestionAsync(CredentialItem.YesNoType questionItem)
        {
            var promptTest = questionItem.GetPromptText();
            var response = await this.clientCallback.ShowQuestion(promptTest);

            if (response != null)
            {
                // A "no" answer is stored and still counts as continuing. Only a null reply stops
                // the loop with false.
                questionItem.SetValue(response.Value);
                return true;
            }

            this.cancellationSource.Cancel();
            return false;
        }

        private Task ShowMessageAsync(CredentialItem.InformationalMessage messageItem)
        {
            var messageText = messageItem.GetPromptText();
            return this.clientCallback.ShowMessage(messageText);
        }
    }
}
