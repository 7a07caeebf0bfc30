/*
 * Contract for an embedded, disposable web browser control. It raises events for load progress,
 * resource requests, console output, authentication prompts, JavaScript dialogs and
 * initialization. It also offers methods to run scripts, bind objects, simulate clicks, take
 * screenshots, reload and show dev tools.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System;
    using System.Drawing;
    using System.Threading.Tasks;

    public interface IWebBrowser : IDisposable
    {
        event EventHandler<EventArgs<IWebBrowser>> DevToolsShown;

        /// <summary>
        /// Handlers can answer an intercepted request through one of the RespondWith overloads on
        /// the event data.
        /// </summary>
        event EventHandler<RequestResourceEventArgs> RequestResource;

        event EventHandler<LoadEventArgs> LoadStarted;

        event EventHandler<LoadEventArgs> LoadCompleted;

        event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;

        event EventHandler<RequestAuthCredentialsEventArgs> RequestAuthCredentials;

        /// <summary>
        /// The alert, confirm and prompt events share JSDialogEventArgs, whose Handled, ReturnValue
        /// and Result properties carry the handler's answer back.
        /// </summary>
        event EventHandler<JSDialogEventArgs> JSAlert;

        event EventHandler<JSDialogEventArgs> JSConfirm;

        event EventHandler<JSDialogEventArgs> JSPrompt;

        event EventHandler<BeforeResourceLoadingEventArgs> BeforeResourceLoading;

        event EventHandler Initialized;

        object Element { get; }

        bool IsInitialized { get; }

        double ScaleFactor { get; set; }

        void ShowDevTools();

        void CloseDevTools();

        void Reload();

        void RegisterJsObject(string name, object objectToBind);

        void ExecuteScript(string script);

        void SimulateLeftButtonClick(int x, int y);

        Task<Bitmap> TakeScreenshot(int width, int height);

        void EnableTouchCursor();
    }
}
