using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Represents extension of <see cref="Clipboard"/> class.
    /// </summary>
    public static class ClipboardEx
    {
        /// <summary>
        /// Custom clipboard format that marks text copied as a whole line. GetText reports it
        /// through isFullLine.
        /// </summary>
        const string radCodeEditorFullLine = "RadCodeEditorFullLine";

        /// <summary>
        /// Copies the text to the clipboard.
        /// </summary>
        /// <param name="e">The key event args.</param>
        /// <param name="textData">The text data.</param>
        /// <returns></returns>
        public static void SetText(KeyEventArgs e, string textData)
        {
            DataObject dataObject = new DataObject();
            dataObject.SetText(textData);
            Clipboard.SetDataObject(dataObject);
        }

        /// <summary>
        /// Copies the full line to the clipboard.
        /// </summary>
        /// <param name="e">The key event args.</param>
        /// <param name="textData">The text data.</param>
        /// <returns></returns>
        public static void SetFullLine(KeyEventArgs e, string textData)
        {
            // The text is stored twice: under the custom format so this editor can recognise a
            // full-line copy, and as plain text so any text consumer can paste it.
            DataObject dataObject = new DataObject();
            dataObject.SetData(radCodeEditorFullLine, textData);
            dataObject.SetText(textData);
            Clipboard.SetDataObject(dataObject);
        }

        /// <summary>
        /// Checks whether the clipboard stores text in 
        /// <see cref="DataFormats.Text"/>, 
        /// <see cref="DataFormats.UnicodeText"/>, or 
        /// <see cref="DataFormats.StringFormat"/>. 
        /// </summary>
        /// <param name="pasteKeyEventArgs">The paste key event args.</param>
        /// <returns></returns>
        public static bool ContainsText(KeyEventArgs pasteKeyEventArgs)
        {
            return Clipboard.ContainsText();
        }

        /// <summary>
        /// Gets the text stored in the clipboard and whether it is full line. 
        /// If there is no text in the clipboard, 
        /// the empty string ("") is returned.
        /// </summary>
        /// <param name="e">The key event args.</param>
        /// <returns></returns>
        public static string GetText(KeyEventArgs e, out bool isFullLine)
        {
            // Read independently of the text check, so it can be true while an empty string is
            // returned.
            isFullLine = Clipboard.ContainsData(radCodeEditorFullLine);
            if (Clipboard.ContainsText())
            {
                return Clipboard.GetText();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
