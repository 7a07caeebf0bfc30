/*
 * Shows the Editor of a CustomEditorBase inside a modal window when ShowEditorCommand runs. The
 * static constructor creates the routed command, binds it at class level for every ModalEditor,
 * and sets the default style key. The executed handler builds a Window that shares the editor's
 * DataContext and blocks on ShowDialog. Afterwards it clears the window's Content.
 */
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents an editor displays button, and when it is clicked it shows the specified editor in a modal window.
    /// </summary>
    public class ModalEditor : CustomEditorBase
    {
        public static readonly ICommand ShowEditorCommand;

        static ModalEditor()
        {
            ShowEditorCommand = new RoutedUICommand("ShowEditorCommand", "ShowEditorCommand", typeof(ModalEditor));
            RegisterCommands();
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModalEditor), new FrameworkPropertyMetadata(typeof(ModalEditor)));
        }

        private static void RegisterCommands()
        {
            CommandManager.RegisterClassCommandBinding(
                typeof(ModalEditor),
                new CommandBinding(ShowEditorCommand, ShowEditorExecuted, CanShowEditorExecute));
        }

        private static void CanShowEditorExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command can always run, so the button is never disabled by it.
            e.CanExecute = true;
        }

        private static void ShowEditorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ModalEditor modalEditor = sender as ModalEditor;
            if (modalEditor != null)
            {
                Window modalWindow = new Window()
                {
                    DataContext = modalEditor.DataContext,
                    Content = modalEditor.Editor,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                modalWindow.ShowDialog();
                // An element can have only one logical parent. Clearing Content after the dialog
                // closes frees the editor, so a later click can host it in a new window.
                modalWindow.Content = null;
            }
        }

        /// <summary>
        /// Raises the Initialized event and applies the default style key of the editor.
        /// </summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // sets the theme
            StyleManager.SetDefaultStyleKey(this, typeof(ModalEditor));
        }

        public ModalEditor()
        {
            TelerikLicense.Verify(this);
        }
    }
}
