/*
 * Holds the editor's margin elements as an observable list and passes an update pass on to them.
 * UpdateUI hands the same context to each entry that is a CodeEditorMargin, in list order, and
 * skips any other element.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.Controls.CodeEditor.UI.Margins
{
    public class CodeEditorMarginsCollection : ObservableCollection<FrameworkElement>
    {
        public void UpdateUI(UIUpdateContext updateContext)
        {
            IEnumerable<CodeEditorMargin> margins = this.Where(x => x is CodeEditorMargin).Cast<CodeEditorMargin>();
            foreach (var margin in margins)
            {
                margin.UpdateUI(updateContext);
            }
        }
    }
}
