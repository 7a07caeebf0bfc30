using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Represents the properties for the <see cref="RadCodeEditor"/>.
    /// </summary>
    public class CodeEditorProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// The name of the <see cref="TabSize"/> property.
        /// </summary>
        public const string TabSizePropertyName = "TabSize";

        private bool keepTabs;
        private bool showSpaces;
        private bool showTabs;
        private int tabSize;
        private string tabString;
        private bool showEndOfLine;

        private WordWrapMode wordWrapMode;

        /// <summary>
        /// Get or sets if spaces will be shown in the editor using the <c>·</c> character.
        /// </summary>
        public bool ShowSpaces
        {
            get
            {
                return this.showSpaces;
            }
            set
            {
                // Assigning an unchanged value raises no PropertyChanged; the other setters follow
                // the same rule.
                if (this.showSpaces != value)
                {
                    this.showSpaces = value;
                    this.OnPropertyChanged("ShowSpaces");
                }
            }
        }

        /// <summary>
        /// Get or sets if tabs will be shown in the editor by leveraging tabSize and tabString.
        /// </summary>
        public bool ShowTabs
        {
            get
            {
                return this.showTabs;
            }
            set
            {
                if (this.showTabs != value)
                {
                    this.showTabs = value;
                    this.OnPropertyChanged("ShowTabs");
                }
            }
        }

        /// <summary>
        /// Gets or sets if tabs (\t) should be used instead of spaces. When true all indents will insert tab characters and all en tered tabs will remain in the document.
        /// </summary>
        public bool KeepTabs
        {
            get
            {
                return this.keepTabs;
            }
            set
            {
                if (this.keepTabs != value)
                {
                    this.keepTabs = value;
                    this.OnPropertyChanged("KeepTabs");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the tab. Cannot be smaller than 1. This property drives the <see cref="TabString"/> property.
        /// </summary>
        /// <value>
        /// The size of the tab.
        /// </value>
        public int TabSize
        {
            get
            {
                return this.tabSize;
            }
            set
            {
                if (this.tabSize != value)
                {
                    // The range check runs only after the equality test, so assigning the current
                    // value never throws; zero or negative throws.
                    if (value <= 0)
                    {
                        throw new ArgumentOutOfRangeException("value");
                    }

                    this.tabSize = value;
                    // Clearing the cached string makes TabString rebuild at the new size, and
                    // TabString is notified because it derives from TabSize.
                    this.tabString = null;
                    this.OnPropertyChanged(TabSizePropertyName);
                    this.OnPropertyChanged("TabString");
                }
            }
        }

        /// <summary>
        /// Specialized property that returns a string containing spaces the size of a tab column.
        /// </summary>
        /// <value>
        /// The tab string.
        /// </value>
        public string TabString
        {
            get
            {
                // Built on first read and cached until TabSize changes; with TabSize 4 this is
                // four spaces.
                if (string.IsNullOrEmpty(this.tabString))
                {
                    this.tabString = new string(' ', this.TabSize);
                }

                return this.tabString;
            }
        }

        /// <summary>
        /// Gets or sets if end of line will be displayed in the editor using Carage Return and Line Feed characters
        /// </summary>
        public bool ShowEndOfLine
        {
            get
            {
                return this.showEndOfLine;
            }
            set
            {
                if (this.showEndOfLine != value)
                {
                    this.showEndOfLine = value;
                    this.OnPropertyChanged("ShowEndOfLine");
                }
            }
        }

        /// <summary>
        /// Gets or sets how the text inside the editor should be wrapped
        /// </summary>
        public WordWrapMode WordWrapMode
        {
            get
            {
                return this.wordWrapMode;
            }
            set
            {
                if (this.wordWrapMode != value)
                {
                    this.wordWrapMode = value;
                    this.OnPropertyChanged("WordWrapMode");
                }
            }
        }   

        /// <summary>
        /// Initializes a new instance of the <see cref="CodeEditorProperties"/> class.
        /// </summary>
        public CodeEditorProperties()
        {
            // The field is set directly, so construction raises no PropertyChanged, and tabString
            // stays null until first read.
            this.tabSize = 4;
        }

        /// <summary>
        /// Determines the indent string to be used for this indentation level. The string can be composed of spaces and tabs depending on the value of KeepTabs.
        /// </summary>
        /// <param name="indentation">The indentation.</param>
        internal string GetIndentString(int indentation)
        {
            // With KeepTabs on, indentation 10 and TabSize 4 gives two tabs and two spaces; with
            // it off, ten spaces. A negative indentation throws from the string constructor.
            if (this.KeepTabs)
            {
                int tabs = indentation / this.TabSize;
                int spaces = indentation % this.TabSize;

                return new string('\t', tabs) + new string(' ', spaces);
            }
            else
            {
                return new string(' ', indentation);
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from nulling the delegate.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
