/*
 * List of CompletionInfo items that raises collection and property change notifications and can
 * filter itself by a text string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt.Completion
{
    public interface ICompletionInfoCollection : IList<CompletionInfo>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        CompletionFilterResult Filter(string filter);
    }
}
