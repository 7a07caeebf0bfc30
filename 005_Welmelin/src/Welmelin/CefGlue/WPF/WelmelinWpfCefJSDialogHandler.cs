using Xilium.CefGlue;

namespace Welmelin.CefGlue.WPF
{
    /// <summary>
    /// Hands alert, confirm and prompt to the owner's JS dialog events; a dialog no listener handled is left to CEF.
    /// </summary>
    public class WelmelinWpfCefJSDialogHandler : CefJSDialogHandler
    {
        private readonly WelmelinWpfCefBrowser owner;

        public WelmelinWpfCefJSDialogHandler(WelmelinWpfCefBrowser owner)
        {
            this.owner = owner;
        }

        protected override bool OnJSDialog(CefBrowser browser, string originUrl, string acceptLang, CefJSDialogType dialogType, string messageText, string defaultPromptText, CefJSDialogCallback callback, out bool suppressMessage)
        {
            suppressMessage = false;
            bool handled;
            bool returnValue = true;
            string userInput = string.Empty;
            switch (dialogType)
            {
                case CefJSDialogType.Alert:
                    handled = this.owner.OnAlert(messageText);
                    break;
                case CefJSDialogType.Confirm:
                    handled = this.owner.OnConfirm(messageText, out returnValue);
                    break;
                default:
                    handled = this.owner.OnPrompt(messageText, defaultPromptText, out returnValue, out userInput);
                    break;
            }

            if (handled)
            {
                callback.Continue(returnValue, userInput ?? string.Empty);
            }

            return handled;
        }
    }
}
