/*
 * Shows a modal message box from any thread and hands the user's choice back as an awaitable
 * result. ShowDialog waits for the application service to load, then builds and shows the window
 * on the UI thread, either directly or by posting to the given context. The caller and the window
 * share one TaskCompletionSource. Each button handler completes it with its own result before
 * closing, and OnClosing completes it with Cancel when the window closes any other way, so the
 * awaited task finishes once the window closes.
 */
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Helpers;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.Windows.Controls;
using MessageBoxButton = Telerik.BlackDragon.Client.Services.MessageBoxButton;
using MessageBoxResult = Telerik.BlackDragon.Client.Services.MessageBoxResult;


namespace Telerik.BlackDragon.Client.UI
{
    public partial class MessageBox : Window
    {
        #region  Others
        /// <summary>
        /// Completed once per window, and the caller of ShowDialog awaits this same instance.
        /// </summary>
        private readonly TaskCompletionSource<MessageBoxResult> resultTaskCompletionSource;

        public MessageBox() : this(new TaskCompletionSource<MessageBoxResult>())
        {
        }

        private MessageBox(TaskCompletionSource<MessageBoxResult> resultTaskCompletionSource)
        {
            InitializeComponent();
            this.resultTaskCompletionSource = resultTaskCompletionSource;
        }

        public static async Task<MessageBoxResult> ShowDialog(MessageBoxData messageBoxData, SynchronizationContext uiContext)
        {
            // messageBoxData.State becomes the task's AsyncState.
            var taskCompletionSource = new TaskCompletionSource<MessageBoxResult>(messageBoxData.State);

            await ServiceLocator.Current.GetInstance<IApplicationService>().EnsureLoaded();

            // On the UI thread, Window.ShowDialog runs a nested modal loop and returns only after
            // the window closes, so the task is already complete at the await below. From another
            // thread, Post queues the work and returns at once.
            if (Application.Current.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                ShowMessageBox(taskCompletionSource, messageBoxData);
            }
            else
            {
                uiContext.Post(() => ShowMessageBox(taskCompletionSource, messageBoxData));
            }

            return await taskCompletionSource.Task;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Covers any close that does not come from a button, such as the title bar. The
            // IsCompleted check stops a second SetResult from throwing after a button has already
            // set the result.
            if (!this.resultTaskCompletionSource.Task.IsCompleted)
            {
                this.resultTaskCompletionSource.SetResult(MessageBoxResult.Cancel);
            }

            base.OnClosing(e);
        }

        private static void ShowMessageBox(TaskCompletionSource<MessageBoxResult> taskCompletionSource, MessageBoxData messageBoxData)
        {
            var messageBox = new MessageBox(taskCompletionSource);

            var viewModel = Windows.MessageBoxViewModel.FromMessageBoxData(messageBoxData);

            messageBox.DataContext = viewModel;
            // Falls back to the main window when the data carries no Window, for example a null
            // owner or an owner that is not a window.
            messageBox.Owner = (messageBoxData.Owner as Window) ?? Application.Current.MainWindow;
            messageBox.SetVisibleButtons(messageBoxData.Button);
            messageBox.SetImage(messageBoxData.Image);

            messageBox.ShowDialog();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The result is set before Close because Close runs OnClosing, which would otherwise
            // record Cancel first and make this SetResult throw.
            this.resultTaskCompletionSource.SetResult(MessageBoxResult.Cancel);
            this.Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.resultTaskCompletionSource.SetResult(MessageBoxResult.No);
            this.Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.resultTaskCompletionSource.SetResult(MessageBoxResult.OK);
            this.Close();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            this.resultTaskCompletionSource.SetResult(MessageBoxResult.Yes);
            this.Close();
        }

        private void SetImage(NotificationImage image)
        {
            var imagePath = NotificationImageHelper.GetImageLocation(image);
            // Uri(string) accepts only absolute locations, so the helper must return an absolute
            // path or this line throws.
            var validImagePath = new System.Uri(imagePath);

            this.IconImage.Source = new BitmapImage(validImagePath);
        }

        private void SetVisibleButtons(MessageBoxButton buttons)
        {
            // A value outside these four cases changes no visibility, and the buttons stay as they
            // were.
            switch (buttons)
            {
                case MessageBoxButton.OK:
                    this.YesButton.Visibility = this.NoButton.Visibility = this.CancelButton.Visibility = Visibility.Collapsed;
                    this.OkButton.Visibility = Visibility.Visible;
                    break;

                case MessageBoxButton.OKCancel:
                    this.YesButton.Visibility = this.NoButton.Visibility = Visibility.Collapsed;
                    this.OkButton.Visibility = this.CancelButton.Visibility = Visibility.Visible;
                    break;

                case MessageBoxButton.YesNoCancel:
                    this.YesButton.Visibility = this.NoButton.Visibility = this.CancelButton.Visibility = Visibility.Visible;
                    this.OkButton.Visibility = Visibility.Collapsed;
                    break;

                case MessageBoxButton.YesNo:
                    this.YesButton.Visibility = this.NoButton.Visibility = Visibility.Visible;
                    this.OkButton.Visibility = this.CancelButton.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        #endregion
    }
}
