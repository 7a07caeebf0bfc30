/*
 * Provides an attached Content property that loads a string into a RadCodeEditor by replacing its
 * whole Document, so editor text can be set or bound from XAML.
 */
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    public static class RadCodeEditorDocumentContentInitializationBehavior
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.RegisterAttached(
                "Content", typeof(string), typeof(RadCodeEditorDocumentContentInitializationBehavior), new PropertyMetadata(OnContentPropertyChanged));

        public static string GetContent(DependencyObject target)
        {
            return (string)target.GetValue(ContentProperty);
        }

        public static void SetContent(DependencyObject target, string content)
        {
            target.SetValue(ContentProperty, content);
        }

        private static void OnContentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var editor = sender as RadCodeEditor;
            // Other element types and null values are ignored. Each new string discards the
            // previous document, including any edits made in the editor.
            if (editor != null && e.NewValue is string)
            {
                editor.Document = new TextDocument((string)e.NewValue);
            }
        }
    }
}
