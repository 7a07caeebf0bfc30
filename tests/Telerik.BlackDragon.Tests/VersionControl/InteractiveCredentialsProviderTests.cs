/*
 * Checks how the credentials provider turns git credential requests into client prompts. Each item
 * is put to the RecordingCallback in order and the answer is written back into it; a dismissed
 * prompt makes Get return false and cancels the token source passed in, which the tests inspect
 * afterwards.
 */
using System.Threading;
using NGit.Transport;
using Telerik.BlackDragon.Common.Data.ClientCallback;
using Telerik.BlackDragon.Common.VersionControl.Providers;
using Xunit;

namespace Telerik.BlackDragon.Tests.VersionControl
{
    public class InteractiveCredentialsProviderTests
    {
        [Fact]
        public void FillsInTheUserNameAndPasswordTheClientGives()
        {
            // The client returns a fixed name and password; the asserts expect both copied into
            // the items, one credentials prompt carrying the full URL, and no cancellation.
            var callback = new RecordingCallback { Credentials = new CredentialData { Username = "ann", Password = "secret" } };
            var tokenSource = new CancellationTokenSource();
            var username = new CredentialItem.Username();
            var password = new CredentialItem.Password();

            var given = new InteractiveCredentialsProvider(callback, tokenSource).Get(new URIish("https://example.test/app.git"), username, password);

            Assert.True(given);
            Assert.Equal("ann", username.GetValue());
            // The password item holds its value as characters, so it is turned into a string to
            // compare.
            Assert.Equal("secret", new string(password.GetValue()));
            Assert.Equal(new[] { "credentials https://example.test/app.git" }, callback.Calls);
            Assert.False(tokenSource.IsCancellationRequested);
        }

        [Fact]
        public void ADismissedPromptCancelsTheOperation()
        {
            // No Credentials are set, so the callback returns null, which is expected to count as
            // a dismissed prompt.
            var callback = new RecordingCallback();
            var tokenSource = new CancellationTokenSource();

            var given = new InteractiveCredentialsProvider(callback, tokenSource).Get(new URIish("https://example.test/app.git"), new CredentialItem.Username(), new CredentialItem.Password());

            Assert.False(given);
            Assert.True(tokenSource.IsCancellationRequested);
        }

        [Fact]
        public void ADismissedQuestionStopsBeforeTheItemsAfterItAndCancels()
        {
            // A null answer dismisses the question, so the informational message after it must
            // never be shown.
            var callback = new RecordingCallback { Answer = null };
            var tokenSource = new CancellationTokenSource();
            var question = new CredentialItem.YesNoType("Trust the host?");

            var given = new InteractiveCredentialsProvider(callback, tokenSource).Get(new URIish("ssh://example.test/app.git"), question, new CredentialItem.InformationalMessage("Welcome"));

            Assert.False(given);
            Assert.Equal(new[] { "question Trust the host?" }, callback.Calls);
            Assert.True(tokenSource.IsCancellationRequested);
        }

        [Fact]
        public void AnAnsweredQuestionIsSetAndTheMessagesAfterItAreShown()
        {
            // False is an answer, not a dismissal: the question takes it, the message after it is
            // shown, and Get still returns true.
            var callback = new RecordingCallback { Answer = false };
            var question = new CredentialItem.YesNoType("Trust the host?");

            var given = new InteractiveCredentialsProvider(callback, new CancellationTokenSource()).Get(new URIish("ssh://example.test/app.git"), question, new CredentialItem.InformationalMessage("Welcome"));

            Assert.True(given);
            Assert.False(question.GetValue());
            Assert.Equal(new[] { "question Trust the host?", "message Welcome" }, callback.Calls);
        }
    }
}
