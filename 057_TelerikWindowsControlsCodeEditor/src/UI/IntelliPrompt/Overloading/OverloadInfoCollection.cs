/*
 * Observable list of overloads; its change events make OverloadListPresenter reset its selection.
 */
using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt.Overloading
{
    public class OverloadInfoCollection : ObservableCollection<OverloadInfo>
    {
    }
}
