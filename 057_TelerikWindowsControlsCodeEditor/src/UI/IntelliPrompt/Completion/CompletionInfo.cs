/*
 * Holds one completion entry: required display text, an optional icon, an optional description
 * that notifies bindings when it changes, and the text to insert, which falls back to the display
 * text. IsClosestMatch is a plain flag with no change notification, set and cleared by the
 * completion list presenter to drive its partial-highlight state.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt.Completion
{
    public class CompletionInfo : INotifyPropertyChanged
    {
        private readonly string insertionText;
        private string description;

        public string Text { get; private set; }
        public ImageSource Icon { get; private set; }
        public bool IsClosestMatch { get; set; }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                // Ordinal comparison means only a real change raises PropertyChanged; assigning
                // the same string again stays silent.
                if (!string.Equals(this.description, value, StringComparison.Ordinal))
                {
                    this.description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        public string InsertionText
        {
            get
            {
                // Text is used whenever no insertion text was given, as with the one- and
                // two-argument constructors and the icon-only one.
                return this.insertionText ?? this.Text;
            }
        }

        public CompletionInfo(string text)
            : this(text, null, null, null)
        {
        }

        public CompletionInfo(string text, string description)
            : this(text, description, null, null)
        {
        }

        public CompletionInfo(string text, ImageSource icon)
            : this(text, null, null, icon)
        {
        }

        public CompletionInfo(string text, string description, ImageSource icon)
            : this(text, description, text, icon)
        {
        }

        public CompletionInfo(string text, string description, string insertionText, ImageSource icon)
        {
            // Null or empty text throws, so no instance has an empty Text.
            Guard.ThrowExceptionIfNullOrEmpty(text, "text");
            
            this.Text = text;
            // Assigned to the field rather than the property, so construction raises no
            // PropertyChanged.
            this.description = description;
            this.insertionText = insertionText;
            this.Icon = icon;    
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }       
        #endregion
    }
}
