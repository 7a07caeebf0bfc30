/*
 * Gives an Image a working Copy command. It binds ApplicationCommands.Copy on the image, always
 * allows it, and sets a context menu whose single item invokes it; executing the command puts the
 * image's bitmap on the clipboard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media.Imaging;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// Because of XamlPartCleanupBehavior behavior for .NET 4.0 the built-in copy command doesn't work for images,
    /// that's why this behavior is needed to handle it manually.
    /// </summary>
    public class CopyImageCommandBehavior : Behavior<Image>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Copy, OnCopyCommandExecuted, CopyCommandCanExecute));

            // Replaces any context menu the image already had.
            this.AssociatedObject.ContextMenu = new ContextMenu();
            this.AssociatedObject.ContextMenu.Items.Add(new MenuItem { Command = ApplicationCommands.Copy, CommandTarget = this.AssociatedObject });
        }

        private void OnCopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
            {
                var imageSource = image.Source as BitmapSource;
                // Only a BitmapSource goes to the clipboard here; other sources, such as drawings,
                // make the copy do nothing.
                if (imageSource != null)
                {
                    Clipboard.SetImage(imageSource);
                }
            }
        }

        private void CopyCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }
}
